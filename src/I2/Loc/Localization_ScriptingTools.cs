/*
 * LocalizedString holds a term that converts to and from string. It translates the term again on
 * every conversion and then applies localization parameters. RegisterGlobalParameters registers
 * itself with the manager as a global parameter source while it is enabled.
 */
using UnityEngine;


namespace I2.Loc
{
	[System.Serializable]
	public struct LocalizedString
	{
		public string mTerm;
		public bool mRTL_IgnoreArabicFix;
		public int  mRTL_MaxLineLength;
		public bool mRTL_ConvertNumbers;

		public static implicit operator string( LocalizedString s)  { return s.ToString();}
		public static implicit operator LocalizedString (string term)  { return new LocalizedString {mTerm = term}; }
		public override string ToString() 
		{
			// The RTL flags are stored as opt-outs, so they are negated before being passed as
			// opt-ins to GetTermTranslation.
			string S = LocalizationManager.GetTermTranslation(mTerm, !mRTL_IgnoreArabicFix, mRTL_MaxLineLength, !mRTL_ConvertNumbers);
			LocalizationManager.ApplyLocalizationParams(ref S);
			return S;
		}
	}

	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		public virtual void OnEnable()
		{
			// The Contains check prevents duplicate registration. Everything is re-localized only
			// after a new addition, so text picks up the new parameter source.
			if (!LocalizationManager.ParamManagers.Contains (this)) 
			{
				LocalizationManager.ParamManagers.Add (this);
				LocalizationManager.LocalizeAll(true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove (this);
		}

		public virtual string GetParameterValue( string ParamName )
		{
			return null;
		}
	}
}
