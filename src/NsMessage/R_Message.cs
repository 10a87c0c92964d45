/*
 * Data holder for one message summary filled from a server message listing.
 */
namespace Prinovex.Api.NsMessage
{
	public class R_Message
	{
		public string Id="";
		public string Subject="";
		public string MessageDate="";
		public string ReceviceDate="";
		public string From="";
		public string To = "";
		public int Size;
		public int Flag;
	}
}
