/*
 * Parses an AU file, a comma-separated table whose first line names the columns, into AuLine
 * objects keyed by lowercased system id; lines that fail to parse become parser warnings, and the
 * others are kept.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable()]
	public class AuFile : ScormContentPlayerObject
	{
		private SortedList auLines = new SortedList();

		public AuFile()
		{
		}

		public AuFile( string auFilePath )
		{
			using( FileInputStream fileInputStream = new FileInputStream( auFilePath ) ) {
				ParseAuFile( fileInputStream );
			}
		}

		/// <summary>
		/// The given stream is closed when parsing ends, because disposing the StreamReader
		/// disposes its stream.
		/// </summary>
		public AuFile( InputStream auFileContentStream )
		{
			ParseAuFile( auFileContentStream );
		}

		private void ParseAuFile(InputStream auFileContentStream)
		{
			char csvDelimiter = ',';
			char csvDelimiterWrapper = '\"';

			using( StreamReader t = new StreamReader( auFileContentStream ) ) {
				string headingLine = t.ReadLine();
				// An empty input throws, while a header with no data lines gives an empty file.
				if( headingLine == null ) {
					throw new ManifestFormatException( "Unexpected end of input stream while reading from the AU file. Is the AU file empty?" );
				}

				headingLine = headingLine.Trim();
				// The header is split on every comma before quotes are removed, so a quoted column
				// name that contains a comma becomes two columns.
				string[] columns = headingLine.Split( new[] { csvDelimiter } );
				for( int i = 0; i < columns.Length; i++ ) {
					columns[ i ] = columns[ i ].Replace( csvDelimiterWrapper.ToString(), "" ).Trim();
				}

				string line = t.ReadLine();
				while( line != null ) {
					line = line.Trim();
					// The text "<CR>" in a data line stands for a line break and becomes CRLF
					// before the line is split.
					line = line.Replace( "<CR>", "\r\n" );

					if( line.Length <= 0 ) {
						line = t.ReadLine();
						continue;
					}

					try {
						// A repeated system id makes SortedList.Add throw ArgumentException, so
						// the first line with that id is kept and each later one only adds a
						// warning.
						AuLine auLine = new AuLine( line, columns );
						auLines.Add( auLine.SystemId.ToLowerInvariant(), auLine );
					} catch( ManifestFormatException e ) {

						AddParserWarning(
							Integration.Implementation.GetString(
								ImportHelper.GetError( ErrorCodes.Cmi5BadLineError ),
								"AU",
								e.Message
							) );
					} catch( ArgumentException e ) {

						AddParserWarning(
							Integration.Implementation.GetString(
								ImportHelper.GetError( ErrorCodes.Cmi5BadLineError ),
								"AU",
								e.Message
							) );
					}

					line = t.ReadLine();
				}
			}
		}

		public AuLine GetAuLine( string systemId )
		{
			// The id must already be lowercased; a missing id returns null.
			return auLines[ systemId ] as AuLine;
		}

		public bool ContainsLineKey( string systemId )
		{
			return auLines.ContainsKey( systemId );
		}

		public AuLine[] AuLines
		{
			// Lines come back sorted by lowercased system id, not in file order.
			get { return new ArrayList( auLines.Values ).ToArray( typeof(AuLine) ) as AuLine[]; }
		}
	}
}
