/*
 * Runs one scripted session against the mail server at HOST PORT and prints every call's return
 * value as it comes back. It creates ann and bob in example.com and checks ann's login with a
 * right and a wrong password. Bob then sends ann two messages, and the program reads ann's folders
 * and Inbox as counts, IDs, summaries, content and raw text. Last it changes ann's password, reads
 * it back and deletes both accounts. Later steps use what earlier ones made: the accounts, the
 * sent messages and the first ID from the list.
 */
using System;
using System.Collections;
using Prinovex.Api;
using Prinovex.Api.NsFolder;
using Prinovex.Api.NsMessage;
using Prinovex.Api.NsUser;

namespace Example
{
	/// <summary>
	/// One pass over the library's calls against the server at HOST PORT, printing each result.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Returns 2 after the usage line when HOST or PORT is missing, and 0 once every step has
		/// run; a PORT that is not a number makes int.Parse throw before anything is sent.
		/// </summary>
		static int Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.Error.WriteLine("usage: Example HOST PORT");
				return 2;
			}
			// No connection is opened here: Env keeps only host and port, and each call below
			// opens its own TCP connection through Env.executeRequest.
			Env env = new Env(args[0], int.Parse(args[1]));
			string domain = "example.com";

			R_UserAccount ann = new R_UserAccount();
			ann.username = "ann";
			ann.domain = domain;
			ann.password = "ann-pw";
			R_UserAccount bob = new R_UserAccount();
			bob.username = "bob";
			bob.domain = domain;
			bob.password = "bob-pw";
			// Both accounts are created before the sends below, which use bob as sender and ann as
			// recipient.
			Console.WriteLine("createUserAccount ann: " + R_UserAccount.createUserAccount(env, ann));
			Console.WriteLine("createUserAccount bob: " + R_UserAccount.createUserAccount(env, bob));
			Console.WriteLine("auth ann, right password: " + R_UserAccount.auth(env, "ann", domain, "ann-pw"));
			Console.WriteLine("auth ann, wrong password: " + R_UserAccount.auth(env, "ann", domain, "wrong"));

			// The recipient is given as one full address, while the sender is given as username
			// and domain apart.
			Console.WriteLine("sendMessage 1: " + R_MessageAdmin.sendMessage(env, "bob", domain, "ann@example.com", "Hello", "First message."));
			Console.WriteLine("sendMessage 2: " + R_MessageAdmin.sendMessage(env, "bob", domain, "ann@example.com", "Again", "Second message."));

			ArrayList folders = new ArrayList();
			Console.WriteLine("getFolderList: " + R_FolderAdmin.getFolderList(env, "ann", domain, folders));
			foreach(Folder f in folders)
				Console.WriteLine("  " + f.FolderName + ": total " + f.iTotalMsg + ", new " + f.iNewMsg + ", read " + f.iReadMsg);

			Console.WriteLine("getMessageCount Inbox: " + R_MessageAdmin.getMessageCount(env, "ann", domain, "Inbox"));
			ArrayList ids = new ArrayList();
			Console.WriteLine("getMessageIDList: " + R_MessageAdmin.getMessageIDList(env, "ann", domain, "Inbox", 0, 10, ids));
			foreach(string id in ids)
				Console.WriteLine("  " + id);
			ArrayList msgs = new ArrayList();
			Console.WriteLine("getRMessageList: " + R_MessageAdmin.getRMessageList(env, "ann", domain, "Inbox", 0, 10, msgs));
			foreach(R_Message m in msgs)
				Console.WriteLine("  " + m.Id + " from " + m.From + ": " + m.Subject + " (" + m.Size + " bytes, flag " + m.Flag + ")");

			// Needs at least one ID in ids; with none, ids[0] throws ArgumentOutOfRangeException
			// and Main ends here.
			string first = (string)ids[0];
			R_Message rm = R_MessageAdmin.getRMessage(env, "ann", domain, "Inbox", first);
			Console.WriteLine("getRMessage " + first + ": " + rm.Subject + ", " + rm.MessageDate);
			Console.WriteLine("getRMessageContent " + first + ": " + R_MessageAdmin.getRMessageContent(env, "ann", domain, "Inbox", first));
			Console.WriteLine("getMessage " + first + ":\n" + R_MessageAdmin.getMessage(env, "ann", domain, "Inbox", first));
			Console.WriteLine("getNewMsgNum: " + R_UserAccount.getNewMsgNum(env, ann));

			// changeUserPassword takes the whole account object, so the new password is set on ann
			// first and getPassword below should read back "new-pw".
			ann.password = "new-pw";
			Console.WriteLine("changeUserPassword: " + R_UserAccount.changeUserPassword(env, ann));
			Console.WriteLine("getPassword: " + R_UserAccount.getPassword(env, "ann", domain));

			// Deleting both accounts at the end means a second run against the same server does
			// not find ann and bob already there when it creates them.
			Console.WriteLine("deleteUserAccount ann: " + R_UserAccount.deleteUserAccount(env, ann));
			Console.WriteLine("deleteUserAccount bob: " + R_UserAccount.deleteUserAccount(env, bob));
			return 0;
		}
	}
}
