/*
 * Checks each call of R_UserAccount, R_FolderAdmin and R_MessageAdmin end to end over real TCP.
 * xUnit builds a new CallTests for every test: its constructor starts an in-memory MailServer on a
 * free loopback port and points an Env at it, and Dispose stops that server. As a result, no
 * account or message carries over from one test to the next. The helpers create accounts in
 * example.com with the password name-pw, and annWithMail fills ann's Inbox and returns its IDs in
 * arrival order. The assertions fix the expected codes: 0 or a count on success, -1 or 1 on
 * refusal, and null for lookups that find nothing.
 */
using System;
using System.Collections;
using MailStandIn;
using Prinovex.Api;
using Prinovex.Api.NsFolder;
using Prinovex.Api.NsMessage;
using Prinovex.Api.NsUser;
using Xunit;

namespace Prinovex.Api.Tests
{
	/// <summary>
	/// Every call of R_UserAccount, R_FolderAdmin and R_MessageAdmin through a real Env on the mail
	/// server stand-in, a new one for each test.
	/// </summary>
	public class CallTests : IDisposable
	{
		/// <summary>
		/// Port 0 lets the listener take a free port. The limits of 3 users and mailbox size 100
		/// are the ones CreateUserAccountAnswersEachRefusalWithItsCode runs into.
		/// </summary>
		MailServer m_srv = new MailServer(0, 3, 100);
		Env m_env;

		public CallTests()
		{
			// Start must come before m_env is built, because m_port holds the real port only once
			// the listener has started.
			m_srv.Start();
			m_env = new Env("127.0.0.1", m_srv.m_port);
		}

		public void Dispose()
		{
			m_srv.Stop();
		}

		static R_UserAccount account(string name)
		{
			R_UserAccount ua = new R_UserAccount();
			ua.username = name;
			ua.domain = "example.com";
			// The password is the name plus "-pw", for example "ann-pw", which Auth and
			// GetPassword check against.
			ua.password = name + "-pw";
			return ua;
		}

		int create(string name)
		{
			return R_UserAccount.createUserAccount(m_env, account(name));
		}

		/// <summary>
		/// ann and bob, and n messages from bob to ann, subjects s0, s1, ... and bodies b0, b1, ...
		/// </summary>
		ArrayList annWithMail(int n)
		{
			// The results are not checked, but both accounts must exist: the server fails a send
			// from an unknown sender and delivers only to local addresses.
			create("ann");
			create("bob");
			for(int i = 0; i < n; i++)
				Assert.Equal(0, R_MessageAdmin.sendMessage(m_env, "bob", "example.com", "ann@example.com", "s" + i, "b" + i));
			ArrayList ids = new ArrayList();
			// Asking from 0 for n IDs returns the whole Inbox in arrival order, so ids[i] is the
			// message with subject s{i} and body b{i}.
			R_MessageAdmin.getMessageIDList(m_env, "ann", "example.com", "Inbox", 0, n, ids);
			return ids;
		}

		[Fact]
		public void CreateUserAccount()
		{
			Assert.Equal(0, create("ann"));
			Assert.Equal(0, R_UserAccount.auth(m_env, "ann", "example.com", "ann-pw"));
		}

		[Fact]
		public void CreateUserAccountAnswersEachRefusalWithItsCode()
		{
			R_UserAccount big = account("big");
			big.max_mailbox_size = 101;
			// The server checks in this order: empty field, existing account, user count, mailbox
			// size. big's 101 exceeds 100 while there are 0 accounts, so the answer is moresize,
			// which is expected as -1.
			Assert.Equal(-1, R_UserAccount.createUserAccount(m_env, big));
			create("ann");
			Assert.Equal(-2, create("ann"));
			Assert.Equal(-3, create(""));
			create("bob");
			create("cid");
			// big was refused, so ann, bob and cid make 3 accounts, and dan hits 3 >= 3 and is
			// answered moreusers, expected as -4.
			Assert.Equal(-4, create("dan"));
		}

		[Fact]
		public void Auth()
		{
			create("ann");
			Assert.Equal(0, R_UserAccount.auth(m_env, "ann", "example.com", "ann-pw"));
			// A wrong password is expected as 1, not as -1.
			Assert.Equal(1, R_UserAccount.auth(m_env, "ann", "example.com", "wrong"));
		}

		[Fact]
		public void ChangeUserPassword()
		{
			R_UserAccount ua = account("ann");
			R_UserAccount.createUserAccount(m_env, ua);
			// The &, < and > must survive escaping both in the request and in the reply XML.
			ua.password = "new & <pw>";
			Assert.Equal(0, R_UserAccount.changeUserPassword(m_env, ua));
			Assert.Equal("new & <pw>", R_UserAccount.getPassword(m_env, "ann", "example.com"));
			// The server answers fail before acting on an unknown account.
			Assert.Equal(-1, R_UserAccount.changeUserPassword(m_env, account("nobody")));
		}

		[Fact]
		public void GetPassword()
		{
			create("ann");
			Assert.Equal("ann-pw", R_UserAccount.getPassword(m_env, "ann", "example.com"));
			Assert.Null(R_UserAccount.getPassword(m_env, "nobody", "example.com"));
		}

		[Fact]
		public void GetNewMsgNum()
		{
			ArrayList ids = annWithMail(2);
			// Reading the content marks ids[0] as read, so 1 of the 2 Inbox messages stays unread.
			R_MessageAdmin.getRMessageContent(m_env, "ann", "example.com", "Inbox", (string)ids[0]);
			Assert.Equal(1, R_UserAccount.getNewMsgNum(m_env, account("ann")));
			Assert.Equal(-1, R_UserAccount.getNewMsgNum(m_env, account("nobody")));
		}

		[Fact]
		public void DeleteUserAccount()
		{
			create("ann");
			Assert.Equal(0, R_UserAccount.deleteUserAccount(m_env, account("ann")));
			Assert.Equal(1, R_UserAccount.auth(m_env, "ann", "example.com", "ann-pw"));
			Assert.Equal(-1, R_UserAccount.deleteUserAccount(m_env, account("ann")));
		}

		[Fact]
		public void GetFolderList()
		{
			ArrayList ids = annWithMail(2);
			// Reading ids[1] leaves Inbox at total 2, new 1, read 1. The folders come back in the
			// server's fixed order: Inbox, Sent, Trash.
			R_MessageAdmin.getRMessageContent(m_env, "ann", "example.com", "Inbox", (string)ids[1]);
			ArrayList folders = new ArrayList();
			Assert.Equal(0, R_FolderAdmin.getFolderList(m_env, "ann", "example.com", folders));
			Assert.Equal(3, folders.Count);
			Folder inbox = (Folder)folders[0];
			Assert.Equal("Inbox", inbox.FolderName);
			Assert.Equal("Inbox", inbox.FolderDesc);
			Assert.Equal(new int[] { 2, 1, 1 }, new int[] { inbox.iTotalMsg, inbox.iNewMsg, inbox.iReadMsg });
			Assert.Equal("Sent", ((Folder)folders[1]).FolderName);
			Assert.Equal("Trash", ((Folder)folders[2]).FolderName);
		}

		[Fact]
		public void GetMessageCount()
		{
			annWithMail(2);
			Assert.Equal(2, R_MessageAdmin.getMessageCount(m_env, "ann", "example.com", "Inbox"));
			// An empty folder that exists gives 0, while an unknown folder gives -1.
			Assert.Equal(0, R_MessageAdmin.getMessageCount(m_env, "ann", "example.com", "Trash"));
		}

		[Fact]
		public void GetMessageIDList()
		{
			ArrayList ids = annWithMail(2);
			Assert.Equal(2, ids.Count);
			// IDs come from one counter that every stored copy shares. Bob's two sends store Inbox
			// 1, Sent 2, Inbox 3, Sent 4, so ann's IDs are "1" and "3".
			Assert.NotEqual(ids[0], ids[1]);
		}

		[Fact]
		public void GetRMessageList()
		{
			annWithMail(2);
			ArrayList msgs = new ArrayList();
			Assert.Equal(2, R_MessageAdmin.getRMessageList(m_env, "ann", "example.com", "Inbox", 0, 10, msgs));
			R_Message m = (R_Message)msgs[1];
			Assert.Equal("s1", m.Subject);
			Assert.Equal("bob@example.com", m.From);
			Assert.Equal("ann@example.com", m.To);
			Assert.Equal(0, m.Flag);
			Assert.True(m.Size > 0);
			Assert.NotEqual("", m.ReceviceDate);
		}

		[Fact]
		public void ListsArePagedByFromAndCount()
		{
			ArrayList ids = annWithMail(3);
			ArrayList page = new ArrayList();
			// With 3 messages, from 1 with count 1 gives to = min(3, 2) = 2, which is only the
			// second ID.
			Assert.Equal(1, R_MessageAdmin.getMessageIDList(m_env, "ann", "example.com", "Inbox", 1, 1, page));
			Assert.Equal(ids[1], page[0]);
			ArrayList msgs = new ArrayList();
			// From 1 with count 5 gives to = min(3, 6) = 3, so two summaries come back, and the
			// second has subject s2.
			Assert.Equal(2, R_MessageAdmin.getRMessageList(m_env, "ann", "example.com", "Inbox", 1, 5, msgs));
			Assert.Equal("s2", ((R_Message)msgs[1]).Subject);
		}

		[Fact]
		public void GetRMessage()
		{
			ArrayList ids = annWithMail(2);
			R_Message m = R_MessageAdmin.getRMessage(m_env, "ann", "example.com", "Inbox", (string)ids[1]);
			Assert.Equal(ids[1], m.Id);
			Assert.Equal("s1", m.Subject);
		}

		[Fact]
		public void GetRMessageContent()
		{
			ArrayList ids = annWithMail(2);
			Assert.Equal("b1", R_MessageAdmin.getRMessageContent(m_env, "ann", "example.com", "Inbox", (string)ids[1]));
			// The content read set the message as read, so its summary now carries flag 1.
			Assert.Equal(1, R_MessageAdmin.getRMessage(m_env, "ann", "example.com", "Inbox", (string)ids[1]).Flag);
		}

		[Fact]
		public void GetMessage()
		{
			ArrayList ids = annWithMail(2);
			string raw = R_MessageAdmin.getMessage(m_env, "ann", "example.com", "Inbox", (string)ids[0]);
			// The raw text is From, To, Subject and Date header lines joined by CRLF, then a blank
			// line and the body; From is the sender's username@domain.
			Assert.StartsWith("From: bob@example.com\r\nTo: ann@example.com\r\nSubject: s0\r\n", raw);
			Assert.EndsWith("\r\n\r\nb0", raw);
		}

		[Fact]
		public void SendMessage()
		{
			create("ann");
			create("bob");
			// Addresses are split on ',' and ';' and trimmed, and x@elsewhere is skipped as not
			// local. Bob gets one copy in his Inbox and one in Sent.
			Assert.Equal(0, R_MessageAdmin.sendMessage(m_env, "bob", "example.com", "ann@example.com; bob@example.com, x@elsewhere", "hi", "hello"));
			Assert.Equal(1, R_MessageAdmin.getMessageCount(m_env, "ann", "example.com", "Inbox"));
			Assert.Equal(1, R_MessageAdmin.getMessageCount(m_env, "bob", "example.com", "Inbox"));
			Assert.Equal(1, R_MessageAdmin.getMessageCount(m_env, "bob", "example.com", "Sent"));
			// No local recipient is left, so the send fails.
			Assert.Equal(-1, R_MessageAdmin.sendMessage(m_env, "bob", "example.com", "x@elsewhere", "hi", "hello"));
			Assert.Equal(-1, R_MessageAdmin.sendMessage(m_env, "nobody", "example.com", "ann@example.com", "hi", "hello"));
		}

		[Fact]
		public void SubjectAndBodyWithMarkupComeBackUnchanged()
		{
			create("ann");
			R_MessageAdmin.sendMessage(m_env, "ann", "example.com", "ann@example.com", "a & <b> \"c\"", "x < y & \"z\" >");
			ArrayList msgs = new ArrayList();
			R_MessageAdmin.getRMessageList(m_env, "ann", "example.com", "Inbox", 0, 1, msgs);
			R_Message m = (R_Message)msgs[0];
			Assert.Equal("a & <b> \"c\"", m.Subject);
			Assert.Equal("x < y & \"z\" >", R_MessageAdmin.getRMessageContent(m_env, "ann", "example.com", "Inbox", m.Id));
		}

		[Fact]
		public void UnknownAccountFolderOrMessageFails()
		{
			ArrayList ids = annWithMail(1);
			Assert.Equal(-1, R_FolderAdmin.getFolderList(m_env, "nobody", "example.com", new ArrayList()));
			Assert.Equal(-1, R_MessageAdmin.getMessageCount(m_env, "ann", "example.com", "Nowhere"));
			Assert.Equal(-1, R_MessageAdmin.getMessageIDList(m_env, "nobody", "example.com", "Inbox", 0, 5, new ArrayList()));
			Assert.Equal(-1, R_MessageAdmin.getRMessageList(m_env, "ann", "example.com", "Nowhere", 0, 5, new ArrayList()));
			Assert.Null(R_MessageAdmin.getRMessage(m_env, "ann", "example.com", "Inbox", "no-such-id"));
			// ann's Sent is empty, so the Inbox ID is not found there.
			Assert.Null(R_MessageAdmin.getRMessageContent(m_env, "ann", "example.com", "Sent", (string)ids[0]));
			// For getMessage the server replies "1" instead of the XML fail response when the
			// message is missing; null is expected here as well.
			Assert.Null(R_MessageAdmin.getMessage(m_env, "ann", "example.com", "Inbox", "no-such-id"));
		}
	}
}
