/*
 * Drives the AR book selection page. Start wires a click handler onto each book button, the back
 * button and the question-mark button, then anchors the back and bellow sprites to the object
 * tagged UI_Root. Choosing a book writes its type key and display name into GlobalBuffer, destroys
 * this page and instantiates the ArDetail_UI prefab, which is created straight after those values
 * are set. Back or Escape swaps to HomePage_UI the same way.
 */
using UnityEngine;
/*
 * AR Page Controller
 * */
public class ARPage_UI_Controller : MonoBehaviour {

	
	//装配在第二个面板的按钮
	public GameObject graffiti_one;
	public GameObject graffiti_two;
	public GameObject graffiti_three;
	public GameObject graffiti_four;
	public GameObject graffiti_five;
	public GameObject wenhao;

	
	//Background buttons and wei_hao
	public GameObject back;
	public GameObject bellow;
	//以上可能需要anchor
	public GameObject HomePage_UI;
	
	public GameObject ArDetail_UI;
	
	// Use this for initialization
	void Start () {
		initWidgetsListener();
		//Add Anchor for them;
		GameObject uiroot=GameObject.FindGameObjectWithTag("UI_Root");
		back.GetComponent<UISprite>().SetAnchor(uiroot);
		bellow.GetComponent<UISprite>().SetAnchor(uiroot);
		
	}
	
	private void initWidgetsListener(){
		UIEventListener.Get(back).onClick=returnHomePage;
		UIEventListener.Get(graffiti_one).onClick=gotoGraffitiOne;
		UIEventListener.Get(graffiti_two).onClick=gotoGraffitiTwo;
		UIEventListener.Get(graffiti_three).onClick=gotoGraffitiThree;
		UIEventListener.Get(graffiti_four).onClick=gotoGraffitiFour;
		UIEventListener.Get(graffiti_five).onClick=gotoGraffitiFive;
		UIEventListener.Get(wenhao).onClick=gotoWenHao;
	}
	private void gotoGraffitiFour(GameObject bn)
	{
		// Both GlobalBuffer fields are set before Instantiate because the buffer is the only thing
		// shown passing the choice to the new detail page.
		GlobalBuffer.ArBookType="graffiti_four";
		GlobalBuffer.ArBookName="涂色书四";
		// Unity defers Destroy to the end of the frame, so the Instantiate after it still runs in
		// this handler.
		Destroy(this.gameObject );
		Instantiate(ArDetail_UI);
	}
	private void gotoGraffitiFive(GameObject bn)
	{
		GlobalBuffer.ArBookType="graffiti_five";
		GlobalBuffer.ArBookName="涂色书五";
		Destroy(this.gameObject );
		Instantiate(ArDetail_UI);
	}
	private void gotoWenHao(GameObject bn)
	{
		DeviceUtil.ToastMessage("尚未推出，敬请期待~");
	}
	private void gotoGraffitiOne(GameObject bn){
		GlobalBuffer.ArBookType="graffiti_one";
		GlobalBuffer.ArBookName="涂色书一";
		Destroy(this.gameObject );
		Instantiate(ArDetail_UI);
	}
	private void gotoGraffitiTwo(GameObject bn){
		GlobalBuffer.ArBookType="graffiti_two";
		GlobalBuffer.ArBookName="涂色书二";
		Destroy(this.gameObject );
		Instantiate(ArDetail_UI);
	}
	private void gotoGraffitiThree(GameObject bn){
		GlobalBuffer.ArBookType="graffiti_three";
		GlobalBuffer.ArBookName="涂色书三";
		Destroy(this.gameObject );
		Instantiate(ArDetail_UI);
	}
	
	private void returnHomePage(GameObject bn){

		Destroy(this.gameObject );
		Instantiate(HomePage_UI);
	}

	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape))//按下返回键
		{
			// Passing null is harmless here because returnHomePage never reads its button
			// argument.
			returnHomePage(null);
		 
		}
	}
}
