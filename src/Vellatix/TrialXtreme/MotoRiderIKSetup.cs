using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Класс для настройки Inverse Kinematics
	/// </summary>
	public class MotoRiderIKSetup : MonoBehaviour
	{
		/// <summary>
		/// Ссылка на текущего персонажа
		/// </summary>
		public CharacterInfo targetCharacter;
		/// <summary>
		/// Объект, в который будет смотреть байкер (рулевая, или вверх дном)
		/// </summary>
		public Transform  lookAt;
		/// <summary>
		/// Объект, в который должны быть направлены его левая рука
		/// </summary>
		public Transform leftHand;
		/// <summary>
		/// Объект, в который должна быть направлена его левая нога (педаль)
		/// </summary>
		public Transform leftFoot;
		/// <summary>
		/// Правая рука
		/// </summary>
		public Transform rightHand;
		/// <summary>
		/// Правая нога
		/// </summary>
		public Transform rightFoot;
		/// <summary>
		/// Корпус
		/// </summary>
		public Transform riderBody;
	}
}
