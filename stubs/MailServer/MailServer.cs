// Stand-in for the mail server's request port, for Prinovex.Api's tests and example: accounts, their
// folders and messages live in memory, and each request is answered as shared/PROTOCOL.md says.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using System.Xml;

namespace MailStandIn
{
	public class MailServer
	{
		public static string[] FOLDERS = { "Inbox", "Sent", "Trash" };

		public int m_port;
		public int m_maxUsers;
		public int m_maxMailboxSize;
		// "username@domain" to Account
		Hashtable m_accounts = new Hashtable();
		int m_lastId = 0;
		TcpListener m_listener;

		public static int Main(string[] args)
		{
			if(args.Length < 1)
			{
				Console.Error.WriteLine("usage: MailServer PORT [MAXUSERS [MAXMAILBOXSIZE]]");
				return 2;
			}
			MailServer srv = new MailServer(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 100, args.Length > 2 ? int.Parse(args[2]) : 1024);
			srv.Start();
			Console.WriteLine("mail server stand-in listening on 127.0.0.1:" + srv.m_port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>
		/// Port 0 takes a free one, which m_port holds once started.
		/// </summary>
		public MailServer(int port, int maxUsers, int maxMailboxSize)
		{
			m_port = port;
			m_maxUsers = maxUsers;
			m_maxMailboxSize = maxMailboxSize;
		}

		public void Start()
		{
			m_listener = new TcpListener(IPAddress.Loopback, m_port);
			m_listener.Start();
			m_port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			Thread t = new Thread(acceptLoop);
			t.IsBackground = true;
			t.Start();
		}

		public void Stop()
		{
			m_listener.Stop();
		}

		void acceptLoop()
		{
			while(true)
			{
				TcpClient client = null;
				try
				{
					client = m_listener.AcceptTcpClient();
				}
				catch(Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(serve, client);
			}
		}

		void serve(object o)
		{
			try
			{
				using(TcpClient client = (TcpClient)o)
				{
					NetworkStream ns = client.GetStream();
					string request = new StreamReader(ns, System.Text.Encoding.UTF8).ReadToEnd();
					string reply = null;
					lock(m_accounts)
					{
						reply = answer(request);
					}
					byte[] buf = System.Text.Encoding.UTF8.GetBytes(reply);
					ns.Write(buf, 0, buf.Length);
				}
			}
			catch(Exception)
			{
			}
		}

		string answer(string request)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml(request);
			}
			catch(XmlException)
			{
				return response("fail", "");
			}
			Hashtable p = new Hashtable();
			foreach(XmlNode xn in doc.SelectNodes("/request/property/*"))
				p[xn.Name] = xn.InnerText;
			string action = doc.SelectSingleNode("/request/class")?.InnerText + "/" + doc.SelectSingleNode("/request/action")?.InnerText;
			string key = p["username"] + "@" + p["domain"];
			Account acc = (Account)m_accounts[key];
			if(action == "R_UserAccount/CreateUserAccount")
				return create(p, key, acc);

			ArrayList msgs = acc == null ? null : (ArrayList)acc.m_folders["" + p["foldername"]];
			Message msg = find(msgs, (string)p["messageid"]);
			if(action == "R_MessageAdmin/GetMessage")
			{
				if(msg == null)
					return "1";
				msg.m_read = true;
				return "0" + msg.raw();
			}
			// a request naming a folder or a message fails when its account, folder or message is unknown
			if(acc == null || (p.ContainsKey("foldername") && msgs == null) || (p.ContainsKey("messageid") && msg == null))
				return response("fail", "");

			System.Text.StringBuilder rt = new System.Text.StringBuilder();
			switch(action)
			{
				case "R_UserAccount/DeleteUserAccount":
					m_accounts.Remove(key);
					break;
				case "R_UserAccount/ChangeUserPassword":
					acc.m_fields["password"] = p["password"];
					break;
				case "R_UserAccount/Auth":
					if("" + acc.m_fields["enable"] != "true" || "" + acc.m_fields["password"] != "" + p["password"])
						return response("fail", "");
					break;
				case "R_UserAccount/GetPassword":
					rt.Append("<property>" + elem("password", "" + acc.m_fields["password"]) + "</property>");
					break;
				case "R_UserAccount/GetNewMsgNum":
					rt.Append("<property>" + elem("num", "" + unread((ArrayList)acc.m_folders["Inbox"])) + "</property>");
					break;
				case "R_FolderAdmin/GetFolderList":
					foreach(string name in FOLDERS)
					{
						ArrayList fm = (ArrayList)acc.m_folders[name];
						int n = unread(fm);
						rt.Append("<folder foldername=\"" + name + "\" foldedesc=\"" + name + "\" imapname=\"" + name + "\" sub=\"0\"");
						rt.Append(" totalmsg=\"" + fm.Count + "\" newmsg=\"" + n + "\" readmsg=\"" + (fm.Count - n) + "\"/>");
					}
					break;
				case "R_MessageAdmin/SendMessage":
					return send(p, key, acc);
				case "R_MessageAdmin/GetMessageCount":
					rt.Append(elem("messagecount", "" + msgs.Count));
					break;
				case "R_MessageAdmin/GetMessageIDList":
				case "R_MessageAdmin/GetRMessageList":
					int from = Math.Max(0, getInt(p["from"]));
					int to = Math.Min(msgs.Count, from + getInt(p["count"]));
					for(int i = from; i < to; i++)
					{
						Message m = (Message)msgs[i];
						if(action == "R_MessageAdmin/GetMessageIDList")
							rt.Append("<message messageid=\"" + SecurityElement.Escape(m.m_id) + "\"/>");
						else
							rt.Append(m.summary());
					}
					break;
				case "R_MessageAdmin/GetRMessage":
					rt.Append(msg.summary());
					break;
				case "R_MessageAdmin/GetRMessageContent":
					msg.m_read = true;
					rt.Append("<message>" + elem("content", msg.m_body) + "</message>");
					break;
				default:
					return response("fail", "");
			}
			return response("ok", rt.ToString());
		}

		string create(Hashtable p, string key, Account acc)
		{
			if("" + p["username"] == "" || "" + p["domain"] == "" || "" + p["password"] == "")
				return response("fail", "");
			if(acc != null)
				return response("exist", "");
			if(m_accounts.Count >= m_maxUsers)
				return response("moreusers", "");
			if(getInt(p["max_mailbox_size"]) > m_maxMailboxSize)
				return response("moresize", "");
			m_accounts[key] = new Account(p);
			return response("ok", "");
		}

		/// <summary>
		/// An unread copy goes to the Inbox of each address in "to" that is an account here, a read
		/// copy to the sender's Sent; fail when no address is local.
		/// </summary>
		string send(Hashtable p, string key, Account acc)
		{
			string date = DateTime.UtcNow.ToString("r");
			int n = 0;
			foreach(string addr in ("" + p["to"]).Split(',', ';'))
			{
				Account rcpt = (Account)m_accounts[addr.Trim()];
				if(rcpt == null)
					continue;
				((ArrayList)rcpt.m_folders["Inbox"]).Add(new Message("" + (++m_lastId), key, p, date, false));
				n++;
			}
			if(n == 0)
				return response("fail", "");
			((ArrayList)acc.m_folders["Sent"]).Add(new Message("" + (++m_lastId), key, p, date, true));
			return response("ok", "");
		}

		static Message find(ArrayList msgs, string id)
		{
			if(msgs != null)
			{
				foreach(Message m in msgs)
				{
					if(m.m_id == id)
						return m;
				}
			}
			return null;
		}

		static int unread(ArrayList msgs)
		{
			int n = 0;
			foreach(Message m in msgs)
			{
				if(!m.m_read)
					n++;
			}
			return n;
		}

		static int getInt(object o)
		{
			int n = 0;
			int.TryParse("" + o, out n);
			return n;
		}

		static string response(string result, string body)
		{
			return "<response>" + elem("result", result) + body + "</response>";
		}

		public static string elem(string name, string value)
		{
			return "<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">";
		}
	}

	class Account
	{
		// every field the create request sent
		public Hashtable m_fields;
		public Hashtable m_folders = new Hashtable();

		public Account(Hashtable fields)
		{
			m_fields = fields;
			foreach(string name in MailServer.FOLDERS)
				m_folders[name] = new ArrayList();
		}
	}

	class Message
	{
		public string m_id;
		public string m_from;
		public string m_to;
		public string m_subject;
		public string m_body;
		public string m_date;
		public bool m_read;

		public Message(string id, string from, Hashtable p, string date, bool read)
		{
			m_id = id;
			m_from = from;
			m_to = "" + p["to"];
			m_subject = "" + p["subject"];
			m_body = "" + p["body"];
			m_date = date;
			m_read = read;
		}

		public string raw()
		{
			return "From: " + m_from + "\r\nTo: " + m_to + "\r\nSubject: " + m_subject + "\r\nDate: " + m_date + "\r\n\r\n" + m_body;
		}

		public string summary()
		{
			string size = "" + System.Text.Encoding.UTF8.GetByteCount(raw());
			return "<message>" + MailServer.elem("id", m_id) + MailServer.elem("subject", m_subject) + MailServer.elem("from", m_from)
				+ MailServer.elem("to", m_to) + MailServer.elem("messagedate", m_date) + MailServer.elem("recevicedate", m_date)
				+ MailServer.elem("size", size) + MailServer.elem("flag", m_read ? "1" : "0") + "</message>";
		}
	}
}
