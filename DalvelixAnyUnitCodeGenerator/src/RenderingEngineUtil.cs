/*
 * Builds and parses marker strings that tag a template line with a variable name and, for ordinary
 * markers, a suite name. createMarkerString writes the form getMarker reads back, and
 * createSuiteMarkerString pairs with getSuiteMarker the same way. Both parsers return null when
 * the prefix is absent.
 */
using System.Text.RegularExpressions;

namespace Dalvelix.AnyUnit.CodeGenerator
{
	public class RenderingEngineUtil
    {
		public const string PROJECT_NAME_VAR = "PROJECT_NAME";
		public const string SUITE_NAME_VAR   = "SUITE_NAME";
		public const string TEST_CASE_NAME_VAR = "TEST_CASE_NAME";

		public const string ITERATE_PREFIX  = "ITERATE_";
		public const string FORSUITE_PREFIX = "FORSUITE_";

		/// <summary>
		/// Both fields come from independent regex searches, so a missing part yields an empty
		/// string rather than null; e.g. "ITERATE_PROJECT_NAME ,SUITE_NAME=Core" with prefix
		/// "ITERATE_" gives varName PROJECT_NAME and suite name Core.
		/// </summary>
		public static Marker getMarker( string s, string markerPrefix )
		{
			if ( !isMarker( s, markerPrefix ) )
				return null;

			// The name stops at the first character that is not a letter or underscore, here the
			// space that createMarkerString puts before the comma.
			Regex regExpVarName  = new Regex( markerPrefix + "(?<varName>[A-Z_]+)"   , RegexOptions.IgnoreCase );
			Regex regExpSuiteVar = new Regex( "SUITE_NAME=(?<suiteName>.+)" , RegexOptions.IgnoreCase );

			string varName 	= "";
			string suitename 	= "";

			Match matchVarName  = regExpVarName.Match( s );
			if ( matchVarName.Success )
				varName 	= matchVarName.Groups["varName"].Value;

			Match matchSuiteName = regExpSuiteVar.Match( s );
			if ( matchSuiteName.Success )
				suitename 	= matchSuiteName.Groups["suiteName"].Value;

			return new Marker( suitename, varName );
		}
			
		public static Marker getSuiteMarker( string s, string markerSuitePrefix )
		{
			if ( !isSuiteMarker( s, markerSuitePrefix ) )
				return null;

			Regex regExpVarName  = new Regex( markerSuitePrefix + "(?<varName>[A-Z_]+)"   , RegexOptions.IgnoreCase ); 

			string varName = "";

			Match matchVarName  = regExpVarName.Match( s );

			if ( matchVarName.Success )
				varName = matchVarName.Groups["varName"].Value;

			return new Marker( "", varName );
		}

		public static bool isSuiteMarker( string s, string markerSuitePrefix )
		{
			// The prefix is used as a regex pattern, not literal text, and may match anywhere in
			// the string.
			Regex regExpIfMarker = new Regex( markerSuitePrefix );

			return regExpIfMarker.Match( s ).Success;
		} 

		public static bool isMarker( string s, string markerPrefix )
		{
			Regex regExpIfMarker = new Regex( markerPrefix );

			return regExpIfMarker.Match( s ).Success;
		} 

		public static string createMarkerString( string varName, string suiteName, string markerPrefix )
		{
			return markerPrefix + varName + " ,SUITE_NAME=" + suiteName;
		}

		public static string createSuiteMarkerString( string varName, string markerSuitePrefix )
		{
			return markerSuitePrefix + varName ;
		}
	}


}
