/*
 * Plain data holder for a folder's names, index, sub flag and message counts, built from server
 * folder listings.
 */
namespace Prinovex.Api.NsFolder
{
	/// <summary>
	/// Summary description for Folder.
	/// </summary>
	public class Folder
	{
		public string FolderName="";
		public string FolderDesc="";
		public string ImapName="";
		public int FolderIndex;
		public bool Sub;
		public int iTotalMsg;
		public int iNewMsg;
		public int iReadMsg;
	}
}
