/*
 * Wraps the message-related server actions: counting, listing, fetching and sending mail for one
 * user and domain. Each public method follows the same path: build an XML request
 * (encodeRequestXml, or encodeSendRequestXml for sending), pass it to env.executeRequest with the
 * class and action names, then read the reply text. Most replies are parsed with ConfParam and
 * checked for a result of fail. getMessage instead reads a raw reply whose first character is a
 * status flag. The static action constants double as the values encodeRequestXml compares against
 * to decide which optional elements to write.
 */
using System;
using Prinovex.Api;
using Prinovex.Api.Xml;
using System.Collections;

namespace Prinovex.Api.NsMessage
{
	/// <summary>
	/// Summary description for R_MessageAdmin.
	/// </summary>
	public class R_MessageAdmin
	{
		public static string m_classname = "R_MessageAdmin";
		public static string ACTION_GetMessageCount = "GetMessageCount";
		public static string ACTION_GetMessageIDList = "GetMessageIDList";
		public static string ACTION_GetRMessageList = "GetRMessageList";
		public static string ACTION_GetRMessage = "GetRMessage";
		public static string ACTION_GetRMessageContent = "GetRMessageContent";
		public static string ACTION_GetMessage = "GetMessage";
		public static string ACTION_SendMessage = "SendMessage";
		
		/// <summary>
		/// Returns the parsed response.messagecount on success and -1 on null arguments or a fail
		/// result. A nonzero executeRequest code is returned unchanged. A missing count element
		/// yields whatever MyUtil.getInt4String makes of an empty string.
		/// </summary>
		public static int getMessageCount(Env env, string username, string domainname, string foldername)
		{
			if(domainname == null || username == null || foldername == null)
				return -1;
			String sendxml = null;
			int iTotal = -1;
			// The paging values and message id are ignored by encodeRequestXml for this action.
			sendxml = encodeRequestXml(ACTION_GetMessageCount,domainname, username, foldername,0, 0, null);
			if(sendxml == null) return -1;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetMessageCount, rt);
			if(n!=0)
				return n;
			
			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return -1;
			}
			
			strRet = retc.getParamString("response.messagecount");
			iTotal = MyUtil.getInt4String(strRet);
			return iTotal;
		}

		/// <summary>
		/// iFrom and iCount are sent as from and count elements. The return value is alRet.Count
		/// after appending, so items already in the list are counted too. For example, a list
		/// holding 3 items that receives 10 messages returns 13.
		/// </summary>
		public static int getRMessageList(Env env, string username, string domainname, string foldername, int iFrom, int iCount, ArrayList alRet)
		{
			if(domainname == null || username == null || foldername == null || alRet == null)
				return -1;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetRMessageList,domainname, username, foldername,iFrom,iCount,null);
			if(sendxml == null) return -1;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetRMessageList, rt);
			if(n!=0)
			{
				// Unlike getMessageCount, any nonzero transport code maps to -1 here.
				return -1;
			}
		
			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return -1;
			}
			ArrayList all = retc.getParams("response.message");
			
			IEnumerator ie = all.GetEnumerator();
			Param pm = null;
			// Each response.message element is read through its child elements by tag name. A
			// missing child becomes an empty string, so Size and Flag then pass an empty input to
			// getInt4String.
			while( ie.MoveNext())
			{
				pm = (Param) ie.Current;
				R_Message rmsg = new R_Message();
				
				rmsg.Id = pm.getSubParamString("id");
				rmsg.Subject = pm.getSubParamString("subject");
				rmsg.From = pm.getSubParamString("from");
				rmsg.To = pm.getSubParamString("to");
				rmsg.MessageDate = pm.getSubParamString("messagedate");
				rmsg.ReceviceDate = pm.getSubParamString("recevicedate");
				rmsg.Size = MyUtil.getInt4String(pm.getSubParamString("size"));
				rmsg.Flag = MyUtil.getInt4String(pm.getSubParamString("flag"));
				
				alRet.Add(rmsg);
			}

			return alRet.Count;
		}
		
		/// <summary>
		/// Returns null on a null user, domain or folder, on a transport error, or on a fail
		/// result. messageID itself may be null and is then sent as an empty messageid element.
		/// </summary>
		public static R_Message getRMessage(Env env, string username, string domainname, string foldername, string messageID)
		{
			if(domainname == null || username == null || foldername == null)
				return null;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetRMessage,domainname, username, foldername,0,0,messageID);
			if(sendxml == null) return null;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetRMessage, rt);
			if(n!=0)
			{
				return null;
			}
		
			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return null;
			}
			ArrayList all = null; 
			all = retc.getParams("response.message");
			
			IEnumerator ie = all.GetEnumerator();
			Param pm = null;
			R_Message rmsg = null;
			// If the reply holds several message elements, only the last one survives. With none,
			// rmsg stays null and null is returned.
			while( ie.MoveNext())
			{
				pm = (Param) ie.Current;
				rmsg = new R_Message();
				
				rmsg.Id = pm.getSubParamString("id");
				rmsg.Subject = pm.getSubParamString("subject");
				rmsg.From = pm.getSubParamString("from");
				rmsg.To = pm.getSubParamString("to");
				rmsg.MessageDate = pm.getSubParamString("messagedate");
				rmsg.ReceviceDate = pm.getSubParamString("recevicedate");
				rmsg.Size = MyUtil.getInt4String(pm.getSubParamString("size"));
				rmsg.Flag = MyUtil.getInt4String(pm.getSubParamString("flag"));
			}

			return rmsg;
		}

		/// <summary>
		/// Uses the same request shape as getRMessage but returns the text of
		/// response.message.content. That text is an empty string when the element is absent,
		/// because getParamString never returns null.
		/// </summary>
		public static string getRMessageContent(Env env, string username, string domainname, string foldername, string messageID)
		{
			if(domainname == null || username == null || foldername == null)
				return null;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetRMessageContent,domainname, username, foldername,0,0,messageID);
			if(sendxml == null) return null;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetRMessageContent, rt);
			if(n!=0)
			{
				return null;
			}
		
			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return null;
			}
			strRet = retc.getParamString("response.message.content");

			return strRet;
		}		
		
		/// <summary>
		/// Collects message ids into alRet from the messageid attribute of each response.message
		/// element. Returns alRet.Count, which includes any items the list already held.
		/// </summary>
		public static int getMessageIDList(Env env, string username, string domainname, string foldername, int iFrom, int iCount, ArrayList alRet)
		{
			if(domainname == null || username == null || foldername == null || alRet == null)
				return -1;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetMessageIDList,domainname, username, foldername,iFrom,iCount, null);
			if(sendxml == null) return -1;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetMessageIDList, rt);
			if(n!=0)
			{
				// if fail this will return -1
				return -1;
			}

			String strRet = rt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				// if fail this will return -1
				return -1;
			}

			ArrayList all = null;
			
			all = retc.getParams("response.message");
			
			IEnumerator ie = all.GetEnumerator();
			Param pm = null;
			String strMsgID = null;
			while( ie.MoveNext())
			{
				pm = (Param) ie.Current;
				// A message element without this attribute adds a null entry.
				strMsgID = pm.getAttribte("messageid");
				alRet.Add(strMsgID);
			}			
			
			
			return alRet.Count;
		}	
		
		/// <summary>
		/// Unlike the other getters, this requires a non-null messageID and does not parse the
		/// reply as XML.
		/// </summary>
		public static string getMessage(Env env, string username, string domainname, string foldername, string messageID)
		{
			if(domainname == null || username == null || foldername == null || messageID==null)
				return null;
			String sendxml = null;
			sendxml = encodeRequestXml(ACTION_GetMessage,domainname, username, foldername,0,0,messageID);
			if(sendxml == null) 
				return null;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetMessage, rt);
			if(n!=0)
			{
				return null;
			}

			if(rt.Length==0)
				return null;
			
			string strRet = rt.ToString();
			// The first character is a status flag. A '1' means failure and gives null; any other
			// first character is stripped, so a reply of "0Hello" returns "Hello". The empty check
			// above keeps strRet[0] from throwing.
			if(strRet[0]=='1')
				return null;
			return strRet.Substring(1);
		}
		
		/// <summary>
		/// Returns 0 on success and -1 for null arguments, transport errors, an empty reply or a
		/// fail result.
		/// </summary>
		public static int sendMessage(Env env, string username, string domainname, string to, string subject, string body)
		{
			if(domainname == null || username == null || to==null || subject == null || body == null)
			{
				return -1;
			}
			
			String sendxml = null;
			sendxml = encodeSendRequestXml(ACTION_SendMessage, domainname, username, to, subject, body);
			if(sendxml == null) 
				return -1;
			
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_SendMessage, rt);
			if(n!=0)
			{
				return -1;
			}

			if(rt.Length==0)
				return -1;
			
			string strRet = rt.ToString();
			
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			strRet = retc.getParamString("response.result");
			if(strRet=="fail")
			{
				return -1;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Each value goes through MyUtil.htmlspecialchars before being placed between its tags.
		/// The body is sent inline in the same request.
		/// </summary>
		static string encodeSendRequestXml(string actionname, string domainname, string username, string to, string subject, string body)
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
			
			rt.Append("<to>");
			rt.Append(MyUtil.htmlspecialchars(to,false,false));
			rt.Append("</to>");
			
			rt.Append("<subject>");
			rt.Append(MyUtil.htmlspecialchars(subject,false,false));
			rt.Append("</subject>");
			
			rt.Append("<body>");
			rt.Append(MyUtil.htmlspecialchars(body,false,false));
			rt.Append("</body>");
			
			rt.Append("</property>");
			
			rt.Append("</request>");
			
			return rt.ToString();
		}
	
		/// <summary>
		/// Always writes username, domain and foldername. From and count are added only for the two
		/// list actions, and messageid only for the three single-message actions; messageid is
		/// written empty when messageID is null. Action names are compared by string value.
		/// </summary>
		static string encodeRequestXml(string actionname, string domainname, string username, string foldername, int iFrom, int iCount, string messageID)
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
			rt.Append("<foldername>");
			rt.Append(MyUtil.htmlspecialchars(foldername,false,false));
			rt.Append("</foldername>");
			
			if(actionname==ACTION_GetMessageIDList || actionname==ACTION_GetRMessageList)
			{
				rt.Append("<from>");
				// For example, iFrom 20 and iCount 10 give <from>20</from><count>10</count>.
				rt.Append("" + iFrom);
				rt.Append("</from>");
				rt.Append("<count>");
				rt.Append("" + iCount);
				rt.Append("</count>");
			}
			
			if(actionname == ACTION_GetMessage || actionname == ACTION_GetRMessage || actionname == ACTION_GetRMessageContent)
			{
				rt.Append("<messageid>");
				if(messageID != null)
					rt.Append(MyUtil.htmlspecialchars(messageID,false,false));
				rt.Append("</messageid>");	
			}
			rt.Append("</property>");
			
			rt.Append("</request>");
			
			return rt.ToString();
		}
	}
}
