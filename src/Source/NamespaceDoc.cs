namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// Serves no other purpose but as a place to attach docs/comments for the API docs.
	/// </summary>
	internal class NamespaceDoc
	{		
	}
}
