/*
 * Fetches a user's folder list from the mail server. getFolderList builds an XML request with
 * encodeRequestXml, sends it through env.executeRequest, parses the reply with ConfParam, and
 * turns each response.folder element into a Folder appended to the caller's list. Folder fields
 * come from element attributes, not from child elements.
 */
using System;
using Prinovex.Api;
using Prinovex.Api.Xml;
using System.Collections;

namespace Prinovex.Api.NsFolder
{
	/// <summary>
	/// Summary description for R_FolderAdmin.
	/// </summary>
	public class R_FolderAdmin
	{
		public static string m_classname = "R_FolderAdmin";
		public static string ACTION_GetFolderList = "GetFolderList";
		/// <summary>
		/// Returns -1 on a null argument or on a reply whose result is fail, returns
		/// executeRequest's own code when that code is nonzero, and returns 0 otherwise. Folders
		/// are appended, so any items already in alRet are kept.
		/// </summary>
		public static int getFolderList(Env env, string username, string domainname, ArrayList alRet)
		{
			if(domainname == null || username == null || alRet == null)
				return -1;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetFolderList,domainname, username);
			if(sendxml == null) return -1;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetFolderList, rt);
			if(n!=0)
			{
				return n;
			}
		
			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			// A reply with no result element reads as an empty string here, so it is treated as
			// success.
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return -1;
			}
			ArrayList all = null;
			
			all = retc.getParams("response.folder");
			
			IEnumerator ie = all.GetEnumerator();
			Param pm = null;
			
			string strTmp = null;
			Folder curfolder = null;
			
			while( ie.MoveNext())
			{
				pm = (Param) ie.Current;
				curfolder = new Folder();
				
				// getAttribte returns null for a missing attribute, so these string fields can end
				// up null rather than holding their empty defaults.
				strTmp = pm.getAttribte("foldername");
				curfolder.FolderName = strTmp;
				strTmp = pm.getAttribte("foldedesc");
				curfolder.FolderDesc = strTmp;
				strTmp = pm.getAttribte("imapname");
				curfolder.ImapName = strTmp;
				
				strTmp = pm.getAttribte("sub");
				curfolder.Sub = MyUtil.getBool4String(strTmp);
				strTmp = pm.getAttribte("totalmsg");
				curfolder.iTotalMsg = MyUtil.getInt4String(strTmp);
				strTmp = pm.getAttribte("newmsg");
				curfolder.iNewMsg = MyUtil.getInt4String(strTmp);
				strTmp = pm.getAttribte("readmsg");
				curfolder.iReadMsg = MyUtil.getInt4String(strTmp);
				
				
				alRet.Add(curfolder);
			}
			return 0;
		}
		
		static string encodeRequestXml(string actionname, string domainname, string username)
		{
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			rt.Append("<request>");
			rt.Append("<class>"+m_classname + "</class>");
			rt.Append("<action>" + actionname+ "</action>");
			
			
			rt.Append("<property>");
			rt.Append("<username>");
			rt.Append(MyUtil.htmlspecialchars(username,false,false));
			rt.Append("</username>");
			rt.Append("<domain>");
			rt.Append(MyUtil.htmlspecialchars(domainname,false,false));
			rt.Append("</domain>");
			
			rt.Append("</property>");
			
			rt.Append("</request>");
			
			return rt.ToString();
		}
	}
}
