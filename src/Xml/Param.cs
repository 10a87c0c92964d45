/*
 * Holds one parsed XML element: its dotted path, own tag name, text value, attributes and child
 * elements.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Prinovex.Api.Xml
{
	/// <summary>
	/// Summary description for Param.
	/// </summary>
	public class Param
	{
		// Data Members
		
		public StringDictionary m_sdAttrs = new StringDictionary();
		
		public string m_Name = "";
		public string m_Value = "";
		public string m_OrgName = "";
		
		public ArrayList  m_alSubParam = new ArrayList();
		
		/// <summary>
		/// Returns null when the attribute is absent; StringDictionary matches keys without regard
		/// to case.
		/// </summary>
		public string getAttribte(string key)
		{
			return m_sdAttrs[key];
		}
		
		public Param getSubParam(string pn)
		{
			IEnumerator ie = m_alSubParam.GetEnumerator();
			Param p = null;
			while(ie.MoveNext())
			{
				p = (Param)ie.Current;
				// Children match on their own tag name, not the dotted path, and the first match
				// wins.
				if(pn == p.m_OrgName)
					return p;
			}
			return null;	
		}
		
		public string getSubParamString(string pn)
		{
			Param p = getSubParam(pn);
			if(p!=null)
					return p.m_Value == null ? "" : p.m_Value;
			return "";
		}
	}
}
