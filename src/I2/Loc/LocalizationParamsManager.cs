/*
 * Keeps a serialized list of named parameter values on a GameObject and answers lookups by name
 * for the localization system. Setting a value updates the first entry with that name, or appends
 * a new entry if none exists. By default it then asks a Localize component on the same object to
 * re-localize with a forced refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
		[SerializeField]
    	public List<ParamValue> _Params = new List<ParamValue>();
	    [Serializable]
    	public struct ParamValue{ public string Name, Value; }

		public string GetParameterValue( string ParamName )
		{
			if (_Params!=null)
            	for (int i=0, imax=_Params.Count; i<imax; ++i )
				{
					if (_Params[i].Name == ParamName)
						return _Params[i].Value;
				}
            // Returns null when the list is null or has no entry with this name. When names are
            // duplicated, the first match wins.
            return null;
		}

		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			bool found = false;
			for (int i = 0, imax = _Params.Count; i < imax; ++i)
			{
				if (_Params[i].Name == ParamName)
				{
					// ParamValue is a struct, so the element is copied out, changed and stored
					// back into the list. Writing to _Params[i].Value directly would not compile.
					var entry = _Params[i];
					entry.Value = ParamValue;
					_Params[i] = entry;
					found = true;
					break;
				}
			}
			if (!found)
			{
				_Params.Add(new ParamValue()
				{
					Name = ParamName,
					Value = ParamValue
				});
			}

			if (localize)
				OnLocalize();
		}

		public void OnLocalize()
		{
			Localize locTarget = GetComponent<Localize>();
			if (locTarget != null)
				locTarget.OnLocalize(true);
		}
	}
}
