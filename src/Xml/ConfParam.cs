/*
 * Parses an XML string into a flat list of Param objects keyed by dotted paths and answers lookups
 * by path. OpenString loads the document and ParseNode walks it recursively, adding every element
 * to m_alParam and linking it into its parent's sub-list. The getters then scan that list
 * linearly. Each OpenString call appends to the same list, so reusing an instance mixes documents.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace Prinovex.Api.Xml
{
	/// <summary>
	/// Summary description for ConfParam.
	/// </summary>
	public class ConfParam
	{		
		public void OpenString(string strXml)
		{
			XmlDocument doc = new XmlDocument ();
			doc.XmlResolver = null;
			StringReader sr = new StringReader(strXml);
			doc.Load(sr);			
			// Only the root element is walked, so an XML declaration or comment before it is skipped.
			ParseNode(null, doc.DocumentElement, "");
			sr.Close();
		}

		/// <summary>
		/// sName joins ancestor names with dots: in
		/// &lt;response&gt;&lt;result&gt;ok&lt;/result&gt;&lt;/response&gt; the inner element
		/// becomes response.result with value ok. Children are added to m_alParam before their
		/// parent. When an element has several text children, the last one wins; with none, its
		/// value stays null.
		/// </summary>
		private void ParseNode(Param parentParm, XmlNode xn, string curName)
		{
			string sName = curName;
			if(sName != "")
				sName += ".";
			sName += xn.Name;

			XmlNodeList xnl = xn.ChildNodes;
			
			string sValue = xn.Value;
			
			Param curParam = new Param();
			
			if(xnl != null)
			{
				int n = xnl.Count;
				XmlNode curnode = null;
				
				for(int i = 0; i < n; i++)
				{
					curnode = xnl.Item(i) ;
					if(curnode.NodeType == XmlNodeType.Text)
					{
						sValue = curnode.Value;
					}
					else
					{
						ParseNode(curParam, curnode, sName);
					}
				}
			}
			
			curParam.m_Name = sName;
			curParam.m_OrgName = xn.Name;
			curParam.m_Value = sValue;
			
			if(xn.Attributes != null)
			{
				IEnumerator ie = xn.Attributes.GetEnumerator();
				XmlAttribute xad = null;
				while(ie.MoveNext())
				{
					xad =(XmlAttribute) ie.Current;
					string strKey = xad.Name;
					string strValue = xad.Value;
					curParam.m_sdAttrs.Add(strKey, strValue);
				}
			}
			
			m_alParam.Add(curParam);
			
			if(parentParm!=null)
				parentParm.m_alSubParam.Add(curParam);
		}
		
		public Param getParam(string strName)
		{
			Param p = null;
			IEnumerator ie = m_alParam.GetEnumerator();
			while(ie.MoveNext())
			{
				p = (Param)ie.Current;
				// Matching compares the full dotted path exactly and returns the first hit in
				// m_alParam.
				if(p.m_Name == strName)
					return p;
			}
			return null;
		}
		
		public string getParamString_null(string strName)
		{
			Param p = getParam(strName);
			if(p==null)
			{
				return null;
			}
			String s = p.m_Value;
			if(s==null)
			{
				return null;
			}
			return s;
		}

		/// <summary>
		/// Unlike getParamString_null, a missing element or value becomes an empty string.
		/// </summary>
		public string getParamString(string strName)
		{
			Param p = getParam(strName);
			if(p==null)
			{
				return "";
			}
			String s = p.m_Value;
			if(s==null)
			{
				return "";
			}
			return s;
		}
		
		public ArrayList getParams(string strName)
		{
			ArrayList alRet = new ArrayList();
			Param p = null;
			IEnumerator ie = m_alParam.GetEnumerator();
			while(ie.MoveNext())
			{
				p = (Param)ie.Current;
				if(p.m_Name == strName)
					alRet.Add(p);
			}
			
			return alRet;
		}
		
		// Data Member
		public ArrayList m_alParam = new ArrayList();
	}
}
