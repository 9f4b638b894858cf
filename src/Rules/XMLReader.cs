/*
 * Reads a tree of XML-like rule files into C# objects, matching element and attribute names to
 * fields and properties by reflection and by the System.Xml.Serialization attributes on the target
 * types. ReadXMLCoroutine drives everything. ReadControlToken and ReadValueToken split the text
 * into tokens, and each open element pushes a pooled RecordScope. When that element closes, its
 * finished object is either assigned to the parent's member or passed to a collection's Add
 * method. An include element with an href opens another file as a new FileScope whose top-level
 * records go into that file's own Results; the coroutine yields once per file opened so progress
 * can be polled with GetPercentComplete, and GetResults joins the records of all files.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Rules;

namespace Rules
{
	public class XMLReader
	{
		/// <summary>
		/// Holds the top-level records of one file. The XmlElement name lets AddRecordDesc map a
		/// record element onto an Add call into this list, and the root types reuse that mapping
		/// under their own names.
		/// </summary>
		class Results
		{
			[XmlElement("record")]
			public List<object> records = new List<object>();
		}

		/// <summary>
		/// State for one file being read. The start/elapsed pairs add up milliseconds over several
		/// stretches, because reading a file is interrupted while its includes are read.
		/// </summary>
		class FileScope
		{
			public DateTime readStart;
			public double readElapsed;

			public DateTime xmlStart;
			public double xmlElapsed;

			public DateTime postProcessStart;
			public double postProcessElapsed;

			public bool isPostProcessed;

			public string name;
			public string text;
			/// <summary>
			/// Read position in text; reaching size ends the file. size stays -1 until AddFile sets
			/// it to the text length.
			/// </summary>
			public int offset;
			public int size = -1;

			/// <summary>
			/// Open element scopes of this file. Index 0 is always the shared root scope pushed by
			/// AddFile, and the close handling never pops it.
			/// </summary>
			public List<RecordScope> recordStack = new List<RecordScope>();
			public Results results = new Results();

			public int errors;
			/// <summary>
			/// lastCopyChangeCount is the CopyChange.count baseline from when this file last became
			/// current; copyChangeCount sums the growth of that counter while this file was being
			/// read.
			/// </summary>
			public int lastCopyChangeCount;
			public int copyChangeCount;

			/// <summary>
			/// File whose include opened this one; null for the first file.
			/// </summary>
			public FileScope parentFS;

			public int projectedOffset;
			/// <summary>
			/// Sum of the sizes of every file included below this one, directly or through nested
			/// includes, added by AddFile.
			/// </summary>
			public int projectedSize;
		}

		/// <summary>
		/// One open element: its name, the object being built, and how that object attaches to its
		/// parent. Instances come from the pool and go back through Destroy when their element
		/// closes.
		/// </summary>
		class RecordScope : IClearable
		{
			public static ObjectPoolManager<RecordScope> pool = new ObjectPoolManager<RecordScope>(new Creator(), 40);
			class Creator : IObjectCreator<RecordScope>
			{
				public RecordScope Create()
				{
					return new RecordScope();
				}
			}

			/// <summary>
			/// Resets every field so a pooled instance starts as a RECORD scope with no name; a
			/// null elementName is what tells the read loop that the next token is the element's
			/// name.
			/// </summary>
			public override void Clear()
			{
				elementName = null;
				record = null;;
				recordDesc = null;;
				elementDesc = null;
				containerValue = null;;
				scopeType = ScopeType.RECORD;
			}

			public string elementName;
			/// <summary>
			/// Object built for this element; for the root scope it is the current file's Results.
			/// </summary>
			public object record;
			public RecordDesc recordDesc;
			public ElementDesc elementDesc;
			/// <summary>
			/// Collection the finished record is passed to through addMethod; null for records that
			/// are assigned to a plain member.
			/// </summary>
			public object containerValue;

			/// <summary>
			/// RECORD is the default. INCLUDEFILE marks an include element, and CONTAINER marks a
			/// wrapper element whose items are added to the grandparent's member, so its own close
			/// assigns nothing.
			/// </summary>
			public enum ScopeType
			{
				RECORD,
				INCLUDEFILE,
				CONTAINER,
			};

			public ScopeType scopeType;
		}

		/// <summary>
		/// How one element name maps onto a member of the parent type. When addMethod is set, the
		/// element is an item passed to the member collection's Add method, and elementType is the
		/// item type rather than the member type.
		/// </summary>
		class ElementDesc
		{
			public ReflectionCache.MemberEntry member;
			public ReflectionCache.TypeEntry memberType;
			public ReflectionCache.MethodEntry addMethod;
			public Type elementType;
			public Dictionary<string, ElementDesc> childElementsByName;		// used for c# attribute arrays
		}

		/// <summary>
		/// Element lookup for one C# type, keyed by member names and by XmlElement or XmlArrayItem
		/// names; built once per type and cached in recordDescByType.
		/// </summary>
		class RecordDesc
		{
			public ReflectionCache.TypeEntry typeEntry;

			public Dictionary<string, ElementDesc> elementByName = new Dictionary<string, ElementDesc>(30, StringComparer.Ordinal);
		}

		/// <summary>
		/// State carried between GetPercentComplete calls: the fraction reported so far and the
		/// total offset already counted.
		/// </summary>
		float percentComplete;
		float percentOffset;
		/// <summary>
		/// Every file opened, in opening order; currentFile is the index of the one being read, and
		/// -1 before the first.
		/// </summary>
		List<FileScope> fileScopes = new List<FileScope>();
		int currentFile = -1;

		/// <summary>
		/// Rebuilt by GetResults from the per-file lists.
		/// </summary>
		Results results = new Results();

		Dictionary<Type, RecordDesc> recordDescByType = new Dictionary<Type, RecordDesc>(100);

		public XMLReader()
		{

		}

		public static string XML_DATA_DIRECTORY
		{
			get
			{
				return RulesManager.RULES_DATA_DIRECTORY;
			}
		}

		/// <summary>
		/// Loads the text through Unity's Resources.Load, which takes asset paths without an
		/// extension, so the last '.xml' and anything after it are cut first; a match at index 0 is
		/// kept. For example 'rules/units.xml' loads 'rules/units'.
		/// </summary>
		public static string ReadFileToText(string filename)
		{
			// remove .xml extension if it already exists
			int index = filename.LastIndexOf(".xml");
			if (index > 0)
			{
				filename = filename.Substring(0, index);
			}

			Debug.Log("RulesManager: Resources.Load " + filename);
			TextAsset directoryFile = Resources.Load(filename) as TextAsset;
			string text = directoryFile.text;
			return text;
		}

		/// <summary>
		/// Reads one structural token into sb after skipping whitespace, and leaves offset just
		/// past it; previousOffset gets the start position for error reports. On success sb holds
		/// one of these: '&lt;' for an element start, a whole comment, '=', '/name' or '/' for a
		/// close, the text after a '&gt;', or a run of letters, digits and underscores. On failure
		/// it returns false with the raw offending text in sb.
		/// </summary>
		static bool ReadControlToken(string stream, out int previousOffset, ref int offset, StringBuilder sb)
		{
			previousOffset = offset;
			sb.Length = 0;

			int sz = stream.Length;

			// eat white space
			while (offset < sz)
			{
				char c = stream[offset];
				if (c == ' ')
				{
				}
				else if (c == '\r' || c == '\n' || c == '\t')
				{
				}
				else
				{
					break;
				}

				offset++;
			}

			// handle all the special characters we need to
			{
				char c = stream[offset];
				if (c == '<')
				{
					sb.Append(stream[offset]);
					offset++;

					c = stream[offset];
					// A '</name>' is handled by the '/' branch below: sb is emptied here and
					// control falls through with c still '/'.
					if (c == '/')
					{
						sb.Length = 0;
						// this is the end of an element, not start, so lets ignore it here
					}
					else if (c == '!')
					{
						while (offset < sz)
						{
							sb.Append(stream[offset]);

							// Requiring six characters from the token start keeps the dashes of
							// the opening '<!--' from ending the comment, so '<!---->' is the
							// shortest comment accepted.
							if ((offset - previousOffset) >= 6 && stream[offset] == '>' && stream[offset - 1] == '-' && stream[offset - 2] == '-')
							{
								offset++;
								return true;
							}

							offset++;
						}

						sb.Length = 0;
						for (var i = previousOffset; i <= offset; ++i)
						{
							sb.Append(stream[i]);
						}

						return false;
					}
					else
					{
						// Only '<' is returned; the element name is read by the next call.
						return true;
					}
				}

				if (c == '=')
				{
					sb.Append(stream[offset]);
					offset++;
					return true;
				}

				else if (c == '/')
				{
					// Covers '</name>' after the fall-through above, and '/>' ending an empty
					// element, which gives just '/'. The '>' must directly follow the name,
					// otherwise the text read so far is returned as a failure.
					sb.Append(c);
					offset++;

					{
						while (offset < sz)
						{
							c = stream[offset];

							if (c >= 'a' && c <= 'z')
							{
								sb.Append(c);
							}
							else if (c >= '0' && c <= '9')
							{
								sb.Append(c);
							}
							else if (c >= 'A' && c <= 'Z')
							{
								sb.Append(c);
							}
							else if (c == '_')
							{
								sb.Append(c);
							}
							else
							{
								break;
							}

							offset++;
						}
					}

					if (c == '>')
					{
						offset++;

						// eat white space
						{
							while (offset < sz)
							{
								c = stream[offset];

								if (c == ' ')
								{
								}
								else if (c == '\r' || c == '\n' || c == '\t')
								{
								}
								else
								{
									break;
								}

								offset++;
							}
						}

						return true;
					}

					sb.Length = 0;
					for (var i = previousOffset; i <= offset; ++i)
					{
						sb.Append(stream[i]);
					}

					return false;
				}

				else if (c == '>')
				{
					// Text content is everything up to the next '<', whitespace included. So
					// '<a>5</a>' delivers '5', and the gap between nested elements arrives as a
					// whitespace token.
					offset++;

					// read all the text after a close bracket up to the next element
					{
						while (offset < sz)
						{
							c = stream[offset];

							if (c == '<')
							{
								break;
							}
							else
							{
								sb.Append(c);
							}

							offset++;
						}
					}
					return true;
				}
			}

			{
				// A name ends before '>', '=' or '/', which are left for the next call, or after
				// one consumed whitespace character. Any other character is consumed and reported
				// together with the text read so far. For 'x="1"' this returns 'x' with offset on
				// '='.
				while (offset < sz)
				{
					char c = stream[offset];

					if (c >= 'a' && c <= 'z')
					{
						sb.Append(c);
					}
					else if (c >= '0' && c <= '9')
					{
						sb.Append(c);
					}
					else if (c >= 'A' && c <= 'Z')
					{
						sb.Append(c);
					}
					else if (c == '_')
					{
						sb.Append(c);
					}
					else
					{
						if (c == '>')
						{
							break;
						}

						if (c == '=')
						{
							break;
						}

						if (c == '/')
						{
							break;
						}

						if (c == ' ')
						{
							offset++;
							break;
						}

						if (c == '\t')
						{
							offset++;
							break;
						}

						if (c == '\r')
						{
							offset++;
							break;
						}

						if (c == '\n')
						{
							offset++;
							break;
						}

						offset++;

						sb.Length = 0;
						for (var i = previousOffset; i < offset; ++i)
						{
							sb.Append(stream[i]);
						}

						return false;
					}

					offset++;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads an attribute value after '='. A quoted value ends at the next quote of the same
		/// kind, and a backslash makes the next character literal, so \" inside double quotes gives
		/// a quote. After a quoted value, trailing whitespace and one '&gt;' are consumed. An
		/// unquoted value is a run of printable non-space ASCII.
		/// </summary>
		static bool ReadValueToken(string stream, ref int offset, StringBuilder sb)
		{
			sb.Length = 0;

			int sz = stream.Length;

			// eat white space
			while (offset < sz)
			{
				char c = stream[offset];
				if (c == ' ')
				{
				}
				else if (c == '\r' || c == '\n' || c == '\t')
				{
				}
				else
				{
					break;
				}

				offset++;
			}

			// handle all the special characters we need to
			char c0 = ' ';
			if (stream[offset] == '"' || stream[offset] == '\'')
			{
				char cq = stream[offset];
				offset++;

				// handle quoted strings - obey all the quoting and escape characters
				bool foundEscapeChar = false;
				while (offset < sz)
				{
					char c = stream[offset];
					c0 = c;

					if (foundEscapeChar)
					{
						sb.Append(c);
						foundEscapeChar = false;
					}
					else if (c == '\\')
					{
						foundEscapeChar = true;
					}
					else if (c == cq)
					{
						// this will work for any size of string
						offset++;
						break;
					}
					else
					{
						sb.Append(c);
					}

					offset++;
				}

				// eat white space
				while (offset < sz)
				{
					c0 = stream[offset];
					if (c0 == ' ')
					{
					}
					else if (c0 == '\r' || c0 == '\n' || c0 == '\t')
					{
					}
					else
					{
						break;
					}

					offset++;
				}

				if (c0 == '>')
				{
					offset++;
				}
			}
			else
			{
				while (offset < sz)
				{
					c0 = stream[offset];

					if (c0 >= '!' && c0 <= '~')
					{
						sb.Append(c0);
					}
					else
					{
						break;
					}

					offset++;
				}

				if (c0 == '>')
				{
					offset++;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the 1-based line of offset. '\n' and '\r' are counted separately and the larger
		/// count wins, so LF, CRLF and CR-only text agree; for 'a\r\nb' at offset 3 both counts are
		/// 2.
		/// </summary>
		static int GetLineNumber(string stream, int offset)
		{
			int lineNumber = 1;

			for (var i = 0; i < offset; ++i)
			{
				char c = stream[i];

				if (c == '\n')
				{
					lineNumber++;
				}
			}

			int char2 = 1;
			for (var i = 0; i < offset; ++i)
			{
				char c = stream[i];

				if (c == '\r')
				{
					char2++;
				}
			}

			return Math.Max(lineNumber, char2);
		}

		/// <summary>
		/// Returns the 0-based column of offset, counting back to the previous '\n' or '\r' with a
		/// tab as four columns. GetLines expands tabs the same way, so the caret lines in
		/// ReportFileError line up with the printed source.
		/// </summary>
		static int GetCharacterNumber(string stream, int offset)
		{
			int characterNumber = 0;

			for (var i = offset - 1; i >= 0; --i)
			{
				char c = stream[i];

				if (c == '\n')
				{
					break;
				}

				if (c == '\r')
				{
					break;
				}

				if (c == '\t')
				{
					characterNumber += 4;
				}
				else
				{
					characterNumber++;
				}
			}

			return characterNumber;
		}

		/// <summary>
		/// Estimates overall progress, assuming the unread part of the root file holds includes in
		/// the same proportion as the part already read. Each call adds to percentComplete the
		/// share of the remaining fraction read since the previous call. Results therefore depend
		/// on earlier calls, and at least one file must be open.
		/// </summary>
		public float GetPercentComplete()
		{
			float fullFileSize = 0.0f;
			float adjustedOffset = 0.0f;

			for (var i = 0; i < fileScopes.Count; ++i)
			{
				fullFileSize += fileScopes[i].size;
				adjustedOffset += fileScopes[i].offset;

				// somehow rootFileInfo.offset gets ahead of rootFileInfo.size
				if (adjustedOffset > fullFileSize)
				{
					RulesManager.Trace(string.Format("GetPercentComplete - offset > size !?!?"));
					adjustedOffset = fullFileSize;
				}
			}

			float rootFileSize = fileScopes[0].size;
			float rootPercentDone = fileScopes[0].offset;

			float fullFileSizeExceptRoot = fullFileSize - rootFileSize;

			float fullFileSizeExceptRootAdjusted = fullFileSize;

			if (rootPercentDone > 0.0f)
			{
				// If f is the root's read fraction (offset / size), the includes met so far are
				// taken to be f of all includes. Example: a root of 1000 chars at offset 250 with
				// 500 chars of includes gives 4 * 500 + 1000 = 3000.
				fullFileSizeExceptRootAdjusted = ((rootFileSize / rootPercentDone) * fullFileSizeExceptRoot) + rootFileSize;
			}

			// Both sides are reduced by what earlier calls counted. Example with one 1000-char
			// file: a call at offset 500 returns 0.5 and stores 500. A later call at 750 reads 250
			// of the remaining 500 and adds 0.5 * 0.5, giving 0.75.
			fullFileSizeExceptRootAdjusted -= percentOffset;
			adjustedOffset -= percentOffset;

			float percentLeft = 1.0f - percentComplete;

			float newPercent = adjustedOffset / fullFileSizeExceptRootAdjusted;

			percentComplete += percentLeft * newPercent;
			percentOffset += adjustedOffset;
			return percentComplete;
		}

		/// <summary>
		/// Concatenates the records of every file in the order the files were opened, so an
		/// included file's records follow those of the file that included it. Each call builds a
		/// new list.
		/// </summary>
		public List<object> GetResults()
		{
			results = new Results();

			for (var i = 0; i < fileScopes.Count; ++ i)
			{
				FileScope fs = fileScopes[i];
				results.records.AddRange(fs.results.records);
			}

			return results.records;
		}

		/// <summary>
		/// Builds and caches the element lookup for type t and stores it on rs. Each member is
		/// reachable under its own name. A member with [XmlElement] is also reachable under that
		/// name: if its type has an Add method, the entry becomes an item entry, otherwise it is
		/// the plain member under a new name. Each [XmlArrayItem] adds an item entry of the
		/// attribute's Type.
		/// </summary>
		RecordDesc AddRecordDesc(RecordScope rs, Type t)
		{
			RecordDesc rd = new RecordDesc();

			ReflectionCache reflectionCache = ReflectionCache.Instance;

			rd.typeEntry = reflectionCache.GetTypeEntry(t);

			foreach (ReflectionCache.MemberEntry me in rd.typeEntry.members)
			{
				ElementDesc ed = new ElementDesc();
				ed.member = me;
				ed.memberType = reflectionCache.GetTypeEntry(me.type);
				ed.elementType = ed.memberType.type;

				rd.elementByName[me.name] = ed;
				// Item names are also recorded on the member's own entry, so a wrapper element
				// named after the member can find its items through childElementsByName.
				ElementDesc containerED = ed;

				// xmlElement specifies what the child element will be called
				XmlElementAttribute xmlElementAttribute = me.GetAttribute<XmlElementAttribute>();
				if (xmlElementAttribute != null)
				{
					// look for Add method for our member type
					List<ReflectionCache.MethodEntry> me_Add_MethodList;
					ed.memberType.methodsByName.TryGetValue("Add", out me_Add_MethodList);
					if (me_Add_MethodList != null)
					{
						ed = new ElementDesc();
						ed.member = me;
						ed.memberType = reflectionCache.GetTypeEntry(me.type);
						// The first Add overload found is used, and its first parameter gives the
						// item type.
						ed.addMethod = me_Add_MethodList[0];
						ed.elementType = ed.addMethod.parameterInfo[0].ParameterType;
					}

					rd.elementByName[xmlElementAttribute.ElementName] = ed;

					if (containerED.childElementsByName == null)
					{
						containerED.childElementsByName = new Dictionary<string, ElementDesc>(StringComparer.Ordinal);
					}

					containerED.childElementsByName[xmlElementAttribute.ElementName] = ed;
				}

				List<XmlArrayItemAttribute> xmlArrayItemAttributeList = me.GetAttributes<XmlArrayItemAttribute>();
				for (var j = 0; j < xmlArrayItemAttributeList.Count; ++j)
				{
					XmlArrayItemAttribute xmlArrayItemAttribute = xmlArrayItemAttributeList[j];

					// look for Add method for our member type
					List<ReflectionCache.MethodEntry> me_Add_MethodList;
					// ed may already be the XmlElement item entry here; both entries carry the
					// same member type, so the Add lookup is the same.
					ed.memberType.methodsByName.TryGetValue("Add", out me_Add_MethodList);
					if (me_Add_MethodList != null)
					{
						ed = new ElementDesc();
						ed.member = me;
						ed.memberType = reflectionCache.GetTypeEntry(me.type);
						ed.addMethod = me_Add_MethodList[0];
						ed.elementType = xmlArrayItemAttribute.Type;
					}
					else
					{
						RulesManager.instance.callbacks.Error(string.Format ("XMLRead Error: [XmlArrayItem({3})] cant be applied, there is no Add method for member {0} ({1}) in C# class {2}", 
							me.name, 
							ReflectionCache.GetFriendlyTypeName(me.type),
							rd.typeEntry.name, 
							xmlArrayItemAttribute.ElementName));
					}

					// Without an Add method, the name still maps to the plain member entry.
					rd.elementByName[xmlArrayItemAttribute.ElementName] = ed;

					if (containerED.childElementsByName == null)
					{
						containerED.childElementsByName = new Dictionary<string, ElementDesc>(StringComparer.Ordinal);
					}

					containerED.childElementsByName[xmlArrayItemAttribute.ElementName] = ed;
				}
			}

			// Overwrites any earlier entry for t; the read loop checks this cache before calling
			// here.
			recordDescByType[t] = rd;
			rs.recordDesc = rd;

			return rd;
		}

		/// <summary>
		/// Loads filename and makes it the current file, with the previously current file as its
		/// parent. The shared root scope is pushed onto its stack and pointed at this file's
		/// Results, so the new file's top-level records go there.
		/// </summary>
		FileScope AddFile(string filename, RecordScope rootRS)
		{
			FileScope parentFS = null;
			if (currentFile >= 0)
			{
				parentFS = fileScopes[currentFile];
			}

			FileScope fs = new FileScope();
			fs.parentFS = parentFS;
			fs.name = filename;
			fs.readStart = DateTime.Now;
			fs.text = ReadFileToText(filename);
			fs.xmlStart = DateTime.Now;
			fs.readElapsed = (fs.xmlStart-fs.readStart).TotalMilliseconds;

			fs.offset = 0;
			fs.size = fs.text.Length;

			fs.recordStack.Add(rootRS);
			rootRS.record = fs.results;

			fs.lastCopyChangeCount = CopyChange.count;
			fs.isPostProcessed = false;

			fileScopes.Add(fs);

			currentFile = fileScopes.Count - 1;

			// charge the time spent so far to the previous file
			if (currentFile > 0)
			{
				FileScope lastFs = fileScopes[currentFile - 1];

				// The CopyChange growth since that file became current is charged to it as well,
				// and both its baselines restart now.
				lastFs.copyChangeCount += (CopyChange.count - lastFs.lastCopyChangeCount);
				lastFs.lastCopyChangeCount = CopyChange.count;

				DateTime now = DateTime.Now;
				lastFs.xmlElapsed += (now - lastFs.xmlStart).TotalMilliseconds;
				lastFs.xmlStart = now;
			}

			// Each ancestor's projectedSize gets this file's size. Example: A includes B (300
			// chars), which includes C (200): B gets 200, and A gets 300 + 200 = 500.
			for (FileScope writingFS = fs; writingFS.parentFS != null; writingFS = writingFS.parentFS)
			{
				writingFS.parentFS.projectedSize += writingFS.size;
			}

			return fs;
		}

		/// <summary>
		/// Parses s as the given primitive kind; float and double use the invariant culture, so
		/// '1.5' parses the same on every locale. The bool, float, double, unsigned and 64-bit
		/// cases throw on malformed text. Null comes back only for a kind not listed, which callers
		/// report as an error.
		/// </summary>
		static object GetPrimitiveValue(ReflectionCache.PrimitiveType primitiveType, Type t, string s)
		{
			switch (primitiveType)
			{
			case ReflectionCache.PrimitiveType.INT:
				return FastParse.parseInt(s);

			case ReflectionCache.PrimitiveType.BOOL:
				return bool.Parse(s);

			case ReflectionCache.PrimitiveType.FLOAT:
				return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

			case ReflectionCache.PrimitiveType.DOUBLE:
				return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

			case ReflectionCache.PrimitiveType.STRING:
				return s;

			case ReflectionCache.PrimitiveType.ENUM:
				return ReflectionCache.Instance.StringToEnum(t, s);

			case ReflectionCache.PrimitiveType.UINT32:
				return uint.Parse(s);
			case ReflectionCache.PrimitiveType.INT64:
				return long.Parse(s);
			case ReflectionCache.PrimitiveType.UINT64:
				return ulong.Parse(s);
			}

			return null;
		}

		/// <summary>
		/// Walks back from offset until numLines breaks of one kind ('\n' or '\r', counted
		/// separately) are seen, or the text start is reached. Returns the index where it stopped,
		/// which is the break character itself.
		/// </summary>
		static int RewindLines(string stream, int offset, int numLines)
		{
			int lineNumber = 0;
			int char2 = 0;

			int i = offset;

			for (i = offset - 1; i >= 0; --i)
			{
				char c = stream[i];

				if (c == '\n')
				{
					lineNumber++;
				}

				if (c == '\r')
				{
					char2++;
				}

				if (char2 >= numLines || lineNumber >= numLines)
				{
					break;
				}

				if (i == 0)
				{
					break;
				}
			}

			return i;
		}

		/// <summary>
		/// Splits text from offset into lines at each '\n' or '\r', expanding tabs to four spaces.
		/// It stops once numLines breaks of either kind are seen; text after the last break is not
		/// returned.
		/// </summary>
		static List<string> GetLines(string stream, int offset, int numLines)
		{
			List<string> lines = new List<string>();

			int sz = stream.Length;

			StringBuilder sb = new StringBuilder();

			int lineNumber = 0;
			int char2 = 0;

			int i = offset;
			for (i = offset; i < sz; ++i)
			{
				char c = stream[i];

				if (c == '\n')
				{
					lineNumber++;
				}

				if (c == '\r')
				{
					char2++;
				}

				if (c == '\n' || stream[i] == '\r')
				{
					lines.Add(sb.ToString());

					sb.Length = 0;

					if (char2 >= numLines || lineNumber >= numLines)
					{
						break;
					}
				}
				else if (i == 0)
				{
					break;
				}
				else if (c == '\t')
				{
					sb.Append("    ");
				}
				else
				{
					sb.Append(c);
				}
			}

			return lines;
		}

		/// <summary>
		/// Prefixes indent spaces; used to put the marker under the error column.
		/// </summary>
		static string GetIndented(string s, int indent)
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < indent; ++i)
			{
				sb.Append(' ');
			}

			sb.Append(s);

			return sb.ToString();
		}

		/// <summary>
		/// Counts the error on the file and reports it through the RulesManager error callback with
		/// file, line and column. The report continues with the source lines before the error
		/// position, a caret marker under the column, and the lines after.
		/// </summary>
		void ReportFileError(FileScope fs, int previousOffset, string str)
		{
			fs.errors ++;

			int lineNumber = GetLineNumber(fs.text, previousOffset);
			int characterNumber = GetCharacterNumber(fs.text, previousOffset);

			RulesManager.instance.callbacks.Error(string.Format("XMLRead Error: {0}:{1}:{2} - {3}", fs.name, lineNumber, characterNumber, str));

			int numCarets = 4;

			int offset = RewindLines(fs.text, previousOffset, numCarets - 1);

			List<string> lines = GetLines(fs.text, offset, numCarets);

			// Numbers the context lines so they count up toward the error's line.
			lineNumber -= lines.Count;

			for (var i = 0; i < lines.Count; ++i)
			{
				RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, lineNumber, lines[i]));
				lineNumber++;
			}

			RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("^", characterNumber)));
			RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("|", characterNumber)));
			RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("+-- YOUR ERROR", characterNumber)));
			RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented(string.Empty, characterNumber)));

			// Reads the same window again with more lines, prints only the ones past the first
			// window, and continues the numbering.
			List<string> afterLines = GetLines(fs.text, offset, lines.Count + numCarets);

			for (var i = lines.Count; i < afterLines.Count; ++i)
			{
				RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, lineNumber, afterLines[i]));
				lineNumber++;
			}

			RulesManager.instance.callbacks.Error(string.Format("XMLRead Error:"));
		}

		/// <summary>
		/// Reads filename and all of its includes, accepting as top-level elements the XmlRoot
		/// names of rootTypes. Each top-level record ends up in its own file's Results. It yields
		/// once after each file is opened and at no other point, so a caller can spread the work
		/// over frames or run it straight through with ReadXMLSynchronous.
		/// </summary>
		public IEnumerator ReadXMLCoroutine(string filename, Type[] rootTypes)
		{
			// because this is a coroutine, be careful of using local vars that wont be run before yield returns

			ReflectionCache.TypeEntry gdType = ReflectionCache.Instance.GetTypeEntry(typeof(GameData));

			StringBuilder sb = new StringBuilder(4096);

			// One root scope is shared by all files; its record is repointed to each file's
			// Results as that file becomes current.
			RecordScope rootRS = RecordScope.pool.Create();
			rootRS.elementName = string.Empty;
			rootRS.record = null;

			// Gives the root scope the 'record' item entry from the XmlElement attribute in
			// Results, which the root types copy below.
			AddRecordDesc(rootRS, typeof(Results));

			for (int i = 0; i < rootTypes.Length; ++i)
			{
				Type t = rootTypes[i];

				ReflectionCache.TypeEntry type = ReflectionCache.Instance.GetTypeEntry(t);

				XmlRootAttribute attr = type.GetAttribute<XmlRootAttribute>();

				if (attr != null)
				{
					// Each root type reuses the Add call into Results.records, but builds objects
					// of type t under its XmlRoot name.
					ElementDesc recordED = rootRS.recordDesc.elementByName["record"];

					ElementDesc ed = new ElementDesc();
					ed.member = recordED.member;
					ed.memberType = recordED.memberType;
					ed.addMethod = recordED.addMethod;
					ed.elementType = t;

					rootRS.recordDesc.elementByName[attr.ElementName] = ed;

					RulesManager.Trace(string.Format("XMLRead: Adding Root {0} : type = {1}", attr.ElementName, t.Name));
				}
				else
				{
					RulesManager.instance.callbacks.Error(string.Format("XMLRead Error: root type {0} is missing the xmlRoot attribute", t.Name));
				}
			}

			FileScope fs = AddFile(filename, rootRS);

			yield return 0;

			RecordScope rs = null;

			string token = null;

			// used to grab the position of the previous token so we can print out errors
			int previousOffset = -1;

			while (true)
			{
				// The current file is finished: close its timing, run post-processing once, then
				// resume the file before it in fileScopes.
				if (fs.offset >= fs.size)
				{
					DateTime now = DateTime.Now;
					fs.xmlElapsed += (now - fs.xmlStart).TotalMilliseconds;
					fs.xmlStart = now;

					if (fs.isPostProcessed == false)
					{
						fs.postProcessStart = now;
						// Adds the CopyChange growth since this file became current, then stamps
						// the total on each GameData record before calling OnLoadComplete.
						fs.copyChangeCount += (CopyChange.count - fs.lastCopyChangeCount);

						for (int i = 0; i < fs.results.records.Count; ++i)
						{
							GameData gd = fs.results.records[i] as GameData;

							if (gd != null)
							{
								gd.copyChangeCount = fs.copyChangeCount;
								gd.OnLoadComplete(fs.name);
							}
						}

						now = DateTime.Now;
						fs.postProcessElapsed += (now - fs.postProcessStart).TotalMilliseconds;
						fs.postProcessStart = now;

						fs.isPostProcessed = true;
					}

					// Stepping back by index rather than by parentFS still reaches the right file,
					// because any file in between has already been read to its end and
					// post-processed, so it falls straight through to the next decrement. Example:
					// A includes B, B finishes, A includes C; when C finishes, B is passed over
					// and A resumes.
					currentFile--;
					if (currentFile < 0)
					{
						break;
					}

					fs = fileScopes[currentFile];
					fs.lastCopyChangeCount = CopyChange.count;
					// The shared root scope must point at the resumed file's Results before that
					// file's next top-level record closes.
					rootRS.record = fs.results;

					if (fs.recordStack.Count > 0)
					{
						// Resumes with the include scope still on top; the '/' after its href
						// value is the next token, and it pops that scope.
						rs = fs.recordStack[fs.recordStack.Count - 1];
					}
					continue;
				}

				bool isSuccess = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);
				if (!isSuccess)
				{
					ReportFileError(fs, previousOffset, string.Format("got {0}, illegal sequence of characters", sb.ToString()));
					continue;
				}

				if (sb == null)
				{
					continue;
				}

				if (sb.Length == 0)
				{
					continue;
				}

				// Comments are dropped. Any other '<' opens a scope whose name is the next token,
				// which the scope's null elementName signals.
				if (sb[0] == '<')
				{
					if (sb.Length > 1)
					{
						if (sb[1] == '!')
						{
							// a comment, just ignore it
							continue;
						}
					}

					rs = RecordScope.pool.Create();
					fs.recordStack.Add(rs);
					token = null;
					continue;
				}

				// No scope is open just after an include switches files or before a file's first
				// '<', so a name or text here cannot be placed.
				if (rs == null)
				{
					ReportFileError(fs, previousOffset, string.Format("got {0}, expecting open scope at the beginning of the file", sb.ToString()));
					continue;
				}

				if (rs.elementName == null)
				{
					if (sb[0] == '<' || sb[0] == '/')
					{
						ReportFileError(fs, previousOffset, string.Format("got {0}, expecting record type, open/close scope invalid here", sb.ToString()));
						continue;
					}

					rs.elementName = sb.ToString();

					// An include element expects href, '=' and a value in that order, then
					// switches to the named file. Its scope stays on this file's stack until the
					// close after the value is read on resumption.
					if (rs.elementName.Equals("include"))
					{
						rs.scopeType = RecordScope.ScopeType.INCLUDEFILE;

						isSuccess = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);

						token = sb.ToString();
						if (token.Equals("href") == false)
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, expecting href", sb.ToString()));
							continue;
						}

						isSuccess = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);

						token = sb.ToString();
						if (token.Equals("=") == false)
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, expecting =", sb.ToString()));
							continue;
						}

						previousOffset = fs.offset;
						isSuccess = ReadValueToken(fs.text, ref fs.offset, sb);

						if (isSuccess == false)
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, expecting valid quoted path", sb.ToString()));
							continue;
						}

						string fieldValue = sb.ToString();

						fs = AddFile(fieldValue, rootRS);

						// next token will be into the root record
						rs = null;
						token = null;
						yield return 0;
						continue;
					}

					// get the record for the parent/container scope

					int parentRSIndex = (fs.recordStack.Count - 2);
					// The new scope is on top, so its parent is the entry below it; since index 0
					// is the root scope, a top-level element's parent is the root.
					RecordScope parentRS = fs.recordStack[parentRSIndex];

					// get the type of our new record based on it's name
					bool ok = parentRS.recordDesc.elementByName.TryGetValue(rs.elementName, out rs.elementDesc);

					// The name is not a member of the parent type, so it may be an item of a
					// wrapper element, found through the parent's childElementsByName.
					if (rs.elementDesc == null)
					{
						// check for matching arrayItem

						if (parentRS.elementDesc != null && parentRS.elementDesc.childElementsByName != null)
						{
							parentRS.elementDesc.childElementsByName.TryGetValue(rs.elementName, out rs.elementDesc);
						}

						if (rs.elementDesc != null)
						{
							// The wrapper's own record is swapped for the grandparent's object, so
							// the item's member lookup and Add go to the object that owns the
							// collection. The wrapper is then marked CONTAINER so its close
							// assigns nothing. Example: with [XmlArrayItem("item")] on member
							// items, <items><item/></items> adds each item to the list held in
							// items of the enclosing record.
							RecordScope grandparentRS = fs.recordStack[parentRSIndex - 1];

							rs.containerValue = parentRS.record;
							parentRS.record = grandparentRS.record;
							parentRS.scopeType = RecordScope.ScopeType.CONTAINER;
						}
						else
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, C# type {1} has no such member or element", rs.elementName, parentRS.recordDesc.typeEntry.name));

							// this is an error, we are unprepared for this element - gobble our way through the end element
							int refCount = 1;
							// Skips tokens until the matching close. Each "<" raises the depth and
							// each '/' lowers it; attribute values are read as values. At depth zero
							// the offset is rewound so the outer loop reads that close token again
							// and pops this scope.
							while (fs.offset < fs.size)
							{
								int previousPreviousOffset = previousOffset;
								isSuccess = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);

								if (isSuccess)
								{
									if (sb.ToString().Equals("<"))
									{
										++refCount;
									}
									else if (sb.ToString().Equals("="))
									{
										// Attribute values are consumed here, so quoted text
										// containing '/' or '<' does not change the depth.
										ReadValueToken(fs.text, ref fs.offset, sb);
										continue;
									}
								}
								
								if (sb.Length > 0 && sb[0] == '/')
								{
									--refCount;
									if (refCount == 0)
									{
										fs.offset = previousOffset;
										previousOffset = previousPreviousOffset;
										break;
									}
								}
							}

							continue;
						}
					}

					// if we have not parsed this element type yet, then lets do so now and cache that info for later

					if (recordDescByType.TryGetValue(rs.elementDesc.elementType, out rs.recordDesc) == false)
					{
						AddRecordDesc(rs, rs.elementDesc.elementType);
					}

					// if the C# member is a container type, e.g. List<EditableRecord>, then
					// lets find the existing container (or make a new one) so we can add our record to it
					ReflectionCache.MethodEntry addMethod = rs.elementDesc.addMethod;
					if (addMethod != null)
					{
						ReflectionCache.MemberEntry member = rs.elementDesc.member;

						// The collection is taken from the member on the parent's object and
						// created through its default constructor when null, so the items of one
						// member build up in a single collection.
						rs.containerValue = member.GetValue.Invoke(parentRS.record);

						if (rs.containerValue == null)
						{
							ReflectionCache.TypeEntry containerTypeEntry = rs.elementDesc.memberType;
							rs.containerValue = containerTypeEntry.InvokeDefaultConstructor.Invoke();
							member.SetValue.Invoke(parentRS.record, rs.containerValue);
						}
					}

					// make our record

					if (rs.recordDesc.typeEntry.InvokeDefaultConstructor != null)
					{
						rs.record = rs.recordDesc.typeEntry.InvokeDefaultConstructor.Invoke();
					}
					else
					{
						continue;
					}
				}

				else if (sb[0] == '/')
				{
					// A '/' closes the top scope. When only the root is on the stack there is
					// nothing to close.
					int lastRSIndex = fs.recordStack.Count - 1;

					int parentRSIndex = lastRSIndex - 1;
					if (parentRSIndex < 0)
					{
						ReportFileError(fs, previousOffset, string.Format("got {0}, no open scope to close - ignoring", sb.ToString()));
						continue;
					}

					RecordScope parentRS = fs.recordStack[parentRSIndex];

					// Text was collected inside this element. A primitive type is parsed from it;
					// for other types, text that is only whitespace is reported as a warning and
					// anything else as an error.
					if (token != null)
					{
						ReflectionCache.TypeEntry typeEntry = rs.recordDesc.typeEntry;

						if (typeEntry.primitiveType != ReflectionCache.PrimitiveType.UNDEFINED)
						{
							rs.record = GetPrimitiveValue(typeEntry.primitiveType, typeEntry.type, token);

							if (rs.record == null)
							{
								ReportFileError(fs, previousOffset, string.Format("got {0}, expected primitive type {1}", token, rs.recordDesc.typeEntry.name));
							}
						}
						else
						{
							token = token.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Replace(" ", string.Empty);
							if (token.Equals(string.Empty))
							{
								ReportFileError(fs, previousOffset, string.Format("WARNING - ignoring empty record for C# class {0}", rs.recordDesc.typeEntry.name));
							}
							else
							{
								ReportFileError(fs, previousOffset, string.Format("got {0}, expected a field from C# class {1}", token, rs.recordDesc.typeEntry.name));
							}
						}

						token = null;
					}

					// Container items go through the Add method. Plain records are assigned to
					// their member on the parent. CONTAINER scopes do neither, because their items
					// were already added one by one, nor do skipped unknown elements.
					if (rs.containerValue != null)
					{
						ReflectionCache.MethodEntry addMethod = rs.elementDesc.addMethod;
						addMethod.Invoke.Invoke(rs.containerValue, new object[] { rs.record });
					}
					else if (rs.scopeType == RecordScope.ScopeType.RECORD && rs.elementDesc != null)
					{
						ReflectionCache.MemberEntry member = rs.elementDesc.member;
						member.SetValue.Invoke(parentRS.record, rs.record);
					}

					// Returns the scope to the pool after its record has been attached, and the
					// next scope down becomes current.
					RecordScope.pool.Destroy(rs);
					fs.recordStack.RemoveAt(lastRSIndex);
					lastRSIndex--;

					rs = fs.recordStack[lastRSIndex];
				}

				else
				{
					// The first loose token after a scope's name is held back. It is an attribute
					// name if '=' follows, or the element's text if a close follows.
					if (token == null)
					{
						token = sb.ToString();
						continue;
					}

					if (sb[0] == '=')
					{
						// get member for token and element name
						ReflectionCache.MemberEntry member;
						// Attribute names must match a member of the element's type directly;
						// XmlElement names do not apply here.
						bool ok = rs.recordDesc.typeEntry.membersByName.TryGetValue(token, out member);
						if (ok == false)
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, expecting a valid field/property of type {1} in attribute", token, rs.elementName));
							continue;
						}

						isSuccess = ReadValueToken(fs.text, ref fs.offset, sb);

						if (isSuccess == false)
						{
							ReportFileError(fs, previousOffset, string.Format("got {3}, expecting quoted string", sb.ToString()));
							continue;
						}

						object val = GetPrimitiveValue(member.primitiveType, member.type, sb.ToString());

						if (val != null)
						{
							member.SetValue.Invoke(rs.record, val);
						}
						else
						{
							ReportFileError(fs, previousOffset, string.Format("got {0}, expected a primitive type, type was {1}", sb.ToString(), ReflectionCache.GetFriendlyTypeName(member.type)));
							// A member type that GetPrimitiveValue does not handle leaves the read
							// loop, which ends reading for all files.
							break;
						}

						// Clearing token lets the next name start a new attribute.
						token = null;
						continue;
					}

					// error - did not see '='

					string s = String.Format("got {0}, expected = or <", sb.ToString());
					// Control characters are spelled out so the message stays on one line.
					s = s.Replace("\n", "<LF>");
					s = s.Replace("\r", "<CR>");
					s = s.Replace("\t", "<TAB>");

					ReportFileError(fs, previousOffset, s);
				}
			}

			RecordScope.pool.Destroy(rootRS);
			rootRS = null;

			double totalPostProcessingElapsed = 0.0;
			// Only post-processing time is summed here; read and XML times stay on each FileScope.
			for (int i = 0; i < fileScopes.Count; ++i)
			{
				fs = fileScopes[i];
				totalPostProcessingElapsed += fs.postProcessElapsed;
			}

			RulesManager.instance.callbacks.Log(string.Format("{0} results read",results.records.Count));
			Console.WriteLine(string.Format("Rules.XMLReader.ReadXMLSynchronous : PostProcessing elapsed time {0:0.00} ms", totalPostProcessingElapsed));
		}

		/// <summary>
		/// Runs the coroutine to completion in one call, ignoring its yields, and logs the
		/// wall-clock time taken.
		/// </summary>
		public void ReadXMLSynchronous(string filename, Type[] rootTypes)
		{
			DateTime now = DateTime.Now;

			IEnumerator coroutine = ReadXMLCoroutine(filename, rootTypes);
			while (coroutine.MoveNext() != false)
			{
			}

			DateTime now2 = DateTime.Now;
			TimeSpan ts = now2.Subtract(now);

			Console.WriteLine(string.Format("ReadXMLSynchronous : elapsed time {0:0.00} ms", ts.TotalMilliseconds));
		}
	}
}
