using System;
using System.IO;
using System.Net.Sockets;
using Prinovex.Api.Xml;

namespace Prinovex.Api
{
	/// <summary>
	/// Joins the library to a mail server: one plain TCP connection per request.
	/// </summary>
	public class Env
	{
		public string m_host = "";
		public int m_port;

		public Env(string host, int port)
		{
			m_host = host;
			m_port = port;
		}

		/// <summary>
		/// Writes sendxml, shuts down the sending side and appends the whole reply to rt; returns 0,
		/// or -5 with rt untouched when the server can't be reached or the exchange breaks, so that
		/// a caller passing the code on can't take it for a count or for a server result (-1 to -4).
		/// classname and action are already inside sendxml.
		/// </summary>
		public int executeRequest(string sendxml, string classname, string action, System.Text.StringBuilder rt)
		{
			try
			{
				using(TcpClient client = new TcpClient(m_host, m_port))
				{
					NetworkStream ns = client.GetStream();
					byte[] buf = System.Text.Encoding.UTF8.GetBytes(sendxml);
					ns.Write(buf, 0, buf.Length);
					client.Client.Shutdown(SocketShutdown.Send);
					StreamReader sr = new StreamReader(ns, System.Text.Encoding.UTF8);
					string reply = sr.ReadToEnd();
					rt.Append(reply);
				}
			}
			catch(Exception)
			{
				return -5;
			}
			return 0;
		}

		/// <summary>
		/// The text of response.result, or "" when there is none.
		/// </summary>
		public static string parseGeneralResponse(string strXml)
		{
			ConfParam retc = new ConfParam();
			retc.OpenString(strXml);
			return retc.getParamString("response.result");
		}
	}
}
