public class AR_Permission{

	public string p_graffiti_one = "f";
	public string p_graffiti_two = "f";
	public string p_graffiti_three = "f";
	public string p_animal = "f";
	public string p_dinosaur = "f";
	public string p_traffic = "f";
	public string p_war = "f";
	public string p_rocket = "f";
}
