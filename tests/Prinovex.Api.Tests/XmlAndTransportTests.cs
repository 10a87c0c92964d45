using System.Collections;
using System.Net;
using System.Net.Sockets;
using Prinovex.Api;
using Prinovex.Api.NsUser;
using Prinovex.Api.Xml;
using Xunit;

namespace Prinovex.Api.Tests
{
	public class XmlAndTransportTests
	{
		[Fact]
		public void ConfParamFlattensAReplyIntoDottedPaths()
		{
			ConfParam c = new ConfParam();
			// Repeated elements share one dotted path, and getParams returns them all in document
			// order.
			c.OpenString("<response><result>ok</result><property><num>3</num></property>"
				+ "<message id=\"a\"><subject></subject></message><message id=\"b\"><subject>x &amp; y</subject></message></response>");
			Assert.Equal("3", c.getParamString("response.property.num"));
			ArrayList all = c.getParams("response.message");
			Assert.Equal(2, all.Count);
			Assert.Equal("a", c.getParam("response.message").getAttribte("id"));
			Assert.Equal("", ((Param)all[0]).getSubParamString("subject"));
			Assert.Equal("x & y", ((Param)all[1]).getSubParamString("subject"));
			Assert.Null(((Param)all[1]).getAttribte("missing"));
			// A missing path gives "" from getParamString and null from getParamString_null.
			Assert.Equal("", c.getParamString("response.missing"));
			Assert.Null(c.getParamString_null("response.missing"));
			c = new ConfParam();
			// An XML declaration and a comment ahead of the root do not shift the paths.
			c.OpenString("<?xml version=\"1.0\"?><!-- reply --><response><result>fail</result></response>");
			Assert.Equal("fail", c.getParamString("response.result"));
		}

		[Fact]
		public void ACallReturnsItsTransportResultWhenNothingListens()
		{
			// Binding port 0 and stopping at once leaves a port that nothing listens on, so the
			// refused connection must come back as -1.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Assert.Equal(-1, R_UserAccount.auth(new Env("127.0.0.1", port), "ann", "example.com", "pw"));
		}
	}
}
