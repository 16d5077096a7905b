namespace UnitTestMonitor
{
	/// <summary>
	/// Serialize as XML
	/// </summary>
	public interface IXmlOutputter
	{
		/// <summary>
		/// Returns the XML text for the given object.
		/// </summary>
		string xml(object inpObject);
	}

}
