/*
 * On Start, turns on the localization manager's option to change culture info.
 */
using UnityEngine;


namespace I2.Loc
{
	public class AutoChangeCultureInfo : MonoBehaviour 
	{
		public void Start()
		{
			LocalizationManager.EnableChangingCultureInfo(true);
		}
	}
}
