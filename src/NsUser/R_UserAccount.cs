/*
 * Represents one mail user account and sends account actions to the server. An instance carries
 * the account's credentials, service switches, mailbox limits and contact details.
 * encodeCreateUserAccount serialises all of them into one request, and the create, delete,
 * change-password and new-message-count calls reuse it with a different action name. auth and
 * getPassword take plain strings instead and build smaller requests. Each call sends its XML
 * through env.executeRequest and maps the reply to an integer or a string.
 */
using System;
using Prinovex.Api;
using Prinovex.Api.Xml;

namespace Prinovex.Api.NsUser
{
	/// <summary>
	/// Summary description for R_UserAccount.
	/// </summary>
	public class R_UserAccount
	{
		public static string m_classname = "R_UserAccount";
		
		public static string ACTION_CreateUserAccount = "CreateUserAccount";
		public static string ACTION_DeleteUserAccount = "DeleteUserAccount";
		public static string ACTION_ChangeUserPassword = "ChangeUserPassword";
		public static string ACTION_GetNewMsgNum = "GetNewMsgNum";
		public static string ACTION_Auth = "Auth";
		public static string ACTION_GetPassword = "GetPassword";
		
		/// <summary>
		/// Returns 0 on success, 1 when the server answers fail, and -1 when executeRequest reports
		/// an error.
		/// </summary>
		public static int auth(Env env, string username, string domain, string password)
		{
			String sendxml = null;
			sendxml = encodeAuth(username, domain, password);
			if(sendxml == null)
			{
				return 1;
			}
			
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_Auth, rt);
			if(n!=0)
				return -1;
			
			String sret = null;
			sret = rt.ToString();
			ConfParam retc = new ConfParam();
			retc.OpenString(sret);
			// getParamString gives an empty string for a missing result element, which is not
			// fail, so that case reports 0.
			String result = retc.getParamString("response.result");
			if(result == "fail")
				return 1;
			return 0;				
		}

		private static string encodeAuth(string username, string domain, string password)
		{
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			rt.Append("<request>");
			// The class name is written literally here rather than taken from m_classname, so
			// changing that field does not change this request.
			rt.Append("<class>R_UserAccount</class>");
			rt.Append("<action>"+ACTION_Auth+"</action>");
			rt.Append("<property>");
			rt.Append("<username>");
			rt.Append(MyUtil.htmlspecialchars(username, false, false));
			rt.Append("</username>");
			rt.Append("<domain>");
			rt.Append(MyUtil.htmlspecialchars(domain, false, false));
			rt.Append("</domain>");
			rt.Append("<password>");
			rt.Append(MyUtil.htmlspecialchars(password, false, false));
			rt.Append("</password>");
			rt.Append("</property>");
			rt.Append("</request>");
			return rt.ToString();						
		}
		
		
		/// <summary>
		/// Sends the whole account, not just the password. A nonzero transport code is returned as
		/// is. Among replies only fail maps to -1; any other value, ok or not, gives 0.
		/// </summary>
		public static int changeUserPassword(Env env, R_UserAccount ua)
		{
			string sendxml = ua.encodeCreateUserAccount(ACTION_ChangeUserPassword);
			if(sendxml == null) 
			{
				return -1;
			}
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_ChangeUserPassword, rt);
			if(n!=0)
			{
				return n;
			}
			
			string strRet = rt.ToString();			
			string gr = Env.parseGeneralResponse(strRet);

			if(gr == "ok")
				return 0;
			
			if(gr == "fail")
			{
				return -1;
			}
			
			return 0;			
		}
				
		/// <summary>
		/// Maps the server's general response to codes: ok gives 0, moresize -1, exist -2, fail -3
		/// and moreusers -4, and any unlisted answer gives 0. A nonzero executeRequest code is
		/// passed through unchanged, so it may coincide with these values.
		/// </summary>
		public static int createUserAccount(Env env, R_UserAccount ua)
		{
			string sendxml = ua.encodeCreateUserAccount(ACTION_CreateUserAccount);
			if(sendxml == null) 
			{
				return -1;
			}
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_CreateUserAccount, rt);
			if(n!=0)
			{
				return n;
			}
			
			string strRet = rt.ToString();			
			string gr = Env.parseGeneralResponse(strRet);

			if(gr == "ok")
				return 0;
			
			if(gr == "moresize")
			{
				return -1;
			}

			if(gr == "exist")
			{
				return -2;
			}

			if(gr == "fail")
			{
				return -3;
			}

			if(gr == "moreusers")
			{
				return -4;
			}
			
			return 0;
		}

		/// <summary>
		/// Sends every field of ua through the same encoder. Returns executeRequest's nonzero code
		/// unchanged, -1 for fail and 0 for anything else.
		/// </summary>
		public static int deleteUserAccount(Env env, R_UserAccount ua)
		{
			string sendxml = ua.encodeCreateUserAccount(ACTION_DeleteUserAccount);
			if(sendxml == null) 
			{
				return -1;
			}
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_DeleteUserAccount, rt);
			if(n!=0)
			{
				return n;
			}
			
			string strRet = rt.ToString();			
			string gr = Env.parseGeneralResponse(strRet);

			if(gr == "ok")
				return 0;
			
			if(gr == "fail")
			{
				return -1;
			}
			
			return 0;
			
		}
		
		/// <summary>
		/// Returns the text of response.property.password. Returns null on a transport error, a
		/// fail result or a missing password element. getParamString_null is used so an absent
		/// element stays distinguishable from an empty password.
		/// </summary>
		public static string getPassword(Env env, string username, string domain)
		{
			string rt = "";
			string sendxml = encodeGetPassword(username, domain);
			if(sendxml == null)
				return null;

			System.Text.StringBuilder sbrt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetPassword, sbrt);
			if(n!=0)
				return null;
			
			String strRet = sbrt.ToString();
			
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			rt = retc.getParamString_null("response.result");
			if(rt == "fail")
			{
				return null;
			}
			rt = retc.getParamString_null("response.property.password");
			return rt;
		}

		static string encodeGetPassword(string username, string domain )
		{
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			rt.Append("<request>");
			rt.Append("<class>R_UserAccount</class>");
			rt.Append("<action>"+ACTION_GetPassword+"</action>");
			rt.Append("<property>");
			rt.Append("<username>");
			rt.Append(MyUtil.htmlspecialchars(username, false, false));
			rt.Append("</username>");
			rt.Append("<domain>");
			rt.Append(MyUtil.htmlspecialchars(domain, false, false));
			rt.Append("</domain>");
			rt.Append("</property>");
			rt.Append("</request>");
			return rt.ToString();			
		}
		
		
		/// <summary>
		/// Returns the count in response.property.num, or -1 on a transport error or a fail result.
		/// </summary>
		public static int getNewMsgNum(Env env, R_UserAccount ua)
		{
			string sendxml = ua.encodeCreateUserAccount(ACTION_GetNewMsgNum);
			if(sendxml == null) 
				return -1;
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			int n = env.executeRequest(sendxml, m_classname, ACTION_GetNewMsgNum, rt);
			if(n!=0)
			{
				return -1;
			}
			string strRet = rt.ToString();
			ConfParam retc = new ConfParam();
			retc.OpenString(strRet);
			string result = retc.getParamString("response.result");
			if(result == "fail")
			{
				// return fail
				return -1;
			}
			string strNum = retc.getParamString("response.property.num");
			// n is reset because it still holds executeRequest's result. If num is missing,
			// getParamString returns an empty string, int.Parse throws and the catch leaves 0. The
			// same happens for text such as "abc" or for a value beyond int range.
			n = 0;
			try{
			n = int.Parse(strNum);
			}
			catch(Exception)
			{
			}
			return n;
		}
		
		/// <summary>
		/// Builds the full account request from this instance's fields in a fixed element order.
		/// String fields pass through MyUtil.htmlspecialchars and integers are appended in decimal,
		/// so max_mailbox_size -1 becomes &lt;max_mailbox_size&gt;-1&lt;/max_mailbox_size&gt;.
		/// </summary>
		string encodeCreateUserAccount(string actionname)
		{
			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			rt.Append("<request>");
			rt.Append("<class>R_UserAccount</class>");
			rt.Append("<action>"+ actionname + "</action>");
			rt.Append("<property>");
			rt.Append("<username>");
			rt.Append(MyUtil.htmlspecialchars(username, false, false));
			rt.Append("</username>");
			rt.Append("<domain>");
			rt.Append(MyUtil.htmlspecialchars(domain, false, false));
			rt.Append("</domain>");
			rt.Append("<password>");
			rt.Append(MyUtil.htmlspecialchars(password, false, false));
			rt.Append("</password>");

			rt.Append("<usertype>");
			rt.Append(MyUtil.htmlspecialchars(usertype, false, false));
			rt.Append("</usertype>");

			rt.Append("<enable>");
			// Booleans are written as the literals true or false, unlike bool.ToString, which
			// would give True or False.
			if (bEnable)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable>");

			rt.Append("<enable_smtp>");
			if (bEnable_smtp)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable_smtp>");
			
			rt.Append("<enable_pop3>");
			if (bEnable_pop3)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable_pop3>");
			
			rt.Append("<enable_imap4>");
			if (bEnable_imap4)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable_imap4>");
			
			rt.Append("<enable_webaccess>");
			if (bEnable_webaccess)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable_webaccess>");
			
			rt.Append("<enable_localdomain>");
			if (bEnable_localdomain)
			{
				rt.Append("true");
			}
			else
			{
				rt.Append("false");
			}
			rt.Append("</enable_localdomain>");
			
			rt.Append("<max_mailbox_size>");
			rt.Append("" + max_mailbox_size);
			rt.Append("</max_mailbox_size>");

			rt.Append("<max_mailbox_msgs>");
			rt.Append("" + max_mailbox_msgs);
			rt.Append("</max_mailbox_msgs>");

			rt.Append("<first_name>");
			rt.Append(MyUtil.htmlspecialchars(first_name, false, false));
			rt.Append("</first_name>");

			rt.Append("<last_name>");
			rt.Append(MyUtil.htmlspecialchars(last_name, false, false));
			rt.Append("</last_name>");
			
			rt.Append("<organiztion>");
			rt.Append(MyUtil.htmlspecialchars(organiztion, false, false));
			rt.Append("</organiztion>");
			
			rt.Append("<department>");
			rt.Append(MyUtil.htmlspecialchars(department, false, false));
			rt.Append("</department>");
			
			rt.Append("<address>");
			rt.Append(MyUtil.htmlspecialchars(address, false, false));
			rt.Append("</address>");
			
			rt.Append("<city>");
			rt.Append(MyUtil.htmlspecialchars(city, false, false));
			rt.Append("</city>");
			
			rt.Append("<postalcode>");
			rt.Append(MyUtil.htmlspecialchars(postalcode, false, false));
			rt.Append("</postalcode>");
			
			rt.Append("<telephone>");
			rt.Append(MyUtil.htmlspecialchars(telephone, false, false));
			rt.Append("</telephone>");
			
			rt.Append("<state_province>");
			rt.Append(MyUtil.htmlspecialchars(state_province, false, false));
			rt.Append("</state_province>");
			
			rt.Append("<country>");
			rt.Append(MyUtil.htmlspecialchars(country, false, false));
			rt.Append("</country>");

			rt.Append("<items>");
			rt.Append("" + items);
			rt.Append("</items>");
			
			rt.Append("</property>");
			
			rt.Append("</request>");
			
			return rt.ToString();
		}
		
		/// <summary>
		/// Identity and password are sent by every instance-based action; empty strings are sent as
		/// empty elements.
		/// </summary>
		public string username="";
		public string domain="";
		public string password="";

		/// <summary>
		/// Unless the caller overrides them, a new instance carries these defaults: usertype U,
		/// every service switch on, both mailbox limits -1 and items 50. Each is sent verbatim.
		/// </summary>
		public string usertype="U";
		
		public bool bEnable = true;
		public bool bEnable_smtp = true;
		public bool bEnable_pop3 = true;
		public bool bEnable_imap4 = true;
		public bool bEnable_webaccess = true;
		public bool bEnable_localdomain = true;
		public int max_mailbox_size = -1;
		public int max_mailbox_msgs = -1;
		public string first_name="";	
		public string last_name="";	
		public string organiztion="";	
		public string department="";	
		public string address="";	
		public string city="";	
		public string postalcode="";	
		public string telephone="";	
		public string state_province="";	
		public string country="";	
		public int items = 50;	
	}
}
