using UnityEngine;
using LitJson;

public class GlobalBuffer
{
    public static bool Checked_Version = false;
    
	public static string Version_Name = "2.2.0";

	public static string New_Version_Name = "2.2.0";

    public static string New_Version_Info = string.Empty;

	/// <summary>
	/// Integer version code kept beside Version_Name, while New_Version_Name and New_Version_Info
	/// start equal to the built-in name and empty respectively.
	/// </summary>
	public static int Version_Code = 6;

	public static string Price;

    public static string REGISTER_USER_NAME = string.Empty;

    public static string ARType;

    public static   bool ArReturn = false;

    public static bool SaoQianReturn = false;

    public static string ArBookType = string.Empty;

    public static string ArBookName = string.Empty;

    public static bool TiYanReturn = false;

    public static string TuSeShu_Version_Name = string.Empty;

    /// <summary>
    /// Each HasChecked flag starts false and pairs with the version name field just above it, which
    /// starts empty.
    /// </summary>
    public static bool HasCheckedTuSeShuVersion = false;

    public static string n3DDinosaur_Version_Name = string.Empty;

    public static bool HasChecked3DDinosaurVersion = false;

    public static string n3DAnimal_Version_Name = string.Empty;
    
    public static bool HasChecked3DAnimalVersion = false;

    public static string n3DVehicle_Version_Name = string.Empty;

    public static bool HasChecked3DVehicleVersion = false;
}
