/*
 * Turns pointer presses and drags into rotation of a circular menu about its screen-space centre,
 * then lets it coast and fall back to a slow automatic spin. The press and drag handlers write
 * AngleOffset, Rotating_Velocity and Is_Auto_Rotating. Update refreshes the menu's screen position
 * and calls RotateControl, which applies and advances the angle each frame.
 */
using UnityEngine;

public class Round_UI_Controller : MonoBehaviour {
		
		
		/// <summary>
		/// 旋转控制
		/// </summary>
		// 自动旋转  角速度  tween 
		const float Auto_Rotating_Velocity=5f;
		
		public Transform CircleMenuTransform;
		
		private float AngleOffset;//角度旋转的偏移量
		private float Rotating_Velocity;//旋转的数率
	
		private Vector3 Previous_Position;//鼠标点击/拖拽前的位置
		private Vector3 CircleMenu_Position;//菜单的屏幕坐标
		
		// 是否自动旋转
		private bool Is_Auto_Rotating=true;
		
		public float Decelerate_Value=1f;
		
		public float Accelerate_Value=0.33f;
		
		
		
		void Start(){
		
				Debug.Log("-------------->"+CircleMenuTransform.position);	
				Debug.Log("-------------->"+CircleMenu_Position);	
		}
		
		
		
		/// <summary>
		/// Circles the menu press.
		/// </summary>
		/// <param name="state">If set to <c>true</c> state.</param>
		public void CircleMenuPress(bool state){
		
				// Pressing stops the spin, zeroes the velocity and records the start point for the
				// first drag. Releasing lets RotateControl coast with the velocity left by the
				// last drag.
				if(state){
				
						Is_Auto_Rotating=false;
						Previous_Position=Input.mousePosition;
				
						Debug.Log(Input.mousePosition);

						Rotating_Velocity=0;	
				
						
						Debug.Log(Previous_Position);
				}
				else{
				Is_Auto_Rotating=true;
						
				}				

		
		}
		
		
		
		/// <summary>
		/// Circles the menu drag.
		/// </summary>
		/// <param name="delta">Delta.</param>
		public void CircleMenuDrag(Vector2 delta){
				
				
				Vector3 Current_Position=Input.mousePosition;
				
		
				// Atan of the slope gives angles only in the range -90 to 90 degrees, so a point
				// and its mirror through the centre get the same angle.
				float current_radians=Mathf.Atan((Current_Position.y-CircleMenu_Position.y)/(Current_Position.x-CircleMenu_Position.x));
				
		
				float Current_Angle=(current_radians/Mathf.PI)*180;
			
		
		
				float pre_radians=Mathf.Atan((Previous_Position.y-CircleMenu_Position.y)/(Previous_Position.x-CircleMenu_Position.x));
		
				
				float Pre_Angle=(pre_radians/Mathf.PI)*180;
		
		
				Debug.Log("current angle ==========="+">"+Current_Angle);
				Debug.Log("pre angle=============="+">"+Pre_Angle);
	
		
				// When the signs differ, the negative angle is flipped and the two are swapped.
				// For example, Pre 80 and Current -85 become Current 80 and Pre 85, giving a delta
				// of -5.
				if(Current_Angle<0&&Pre_Angle>0){
					
						Current_Angle*=-1;
			
						float temp=Current_Angle;
					
						Current_Angle=Pre_Angle;
					
						Pre_Angle=temp;
			
				}
		
		
		
		if(Current_Angle>0&&Pre_Angle<0){
		
						Pre_Angle*=-1;
						
						float temp=Current_Angle;
						
						Current_Angle=Pre_Angle;
						
						Pre_Angle=temp;

				
				}
		
				
				float deltaAngle=Current_Angle-Pre_Angle;
				
				Debug.Log("delta angle ==========="+">"+deltaAngle);
				
				AngleOffset=(AngleOffset+deltaAngle)%360;
				
				
				
				
				// Velocity is the drag rate scaled by Accelerate_Value. For example, a 5 degree
				// delta over 0.02 s gives 250 * 0.33 = 82.5 degrees per second.
				Rotating_Velocity=(deltaAngle/Time.deltaTime)*Accelerate_Value;
			
				Previous_Position=Current_Position;
		
		}
		
		
		
		/// <summary>
		/// Rotates the control.
		/// </summary>
		private void RotateControl(){
		
				
				CircleMenuTransform.localEulerAngles=new Vector3(0,0,AngleOffset);
				
				if(Is_Auto_Rotating){
				
						// Above 5 degrees per second the menu coasts, losing Decelerate_Value per
						// frame rather than per second. From 82.5 that takes about 78 frames,
						// after which the constant -5 degrees per second spin takes over.
						if(Mathf.Abs(Rotating_Velocity)>Auto_Rotating_Velocity){
					
								if(Rotating_Velocity>0){
								
										AngleOffset=(AngleOffset+Time.deltaTime*Rotating_Velocity)%360;
										
										Rotating_Velocity-=Decelerate_Value;
								}
								else{
								
										AngleOffset=(AngleOffset+Time.deltaTime*Rotating_Velocity)%360;

										Rotating_Velocity+=Decelerate_Value;

								
								}
						
						
						}
						else{
								
								AngleOffset=(AngleOffset-Time.deltaTime*Auto_Rotating_Velocity)%360;
					    }
				}
		}
		
		
		
		
		// Update is called once per frame
		void Update () {
		
				CircleMenu_Position=Camera.main.WorldToScreenPoint(CircleMenuTransform.position);

				RotateControl();

		}
}
