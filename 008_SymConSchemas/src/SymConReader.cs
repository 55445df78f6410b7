/*
 * Reads one pool XML file, validated against the XSD in the schema directory, into a ModuleModel,
 * and can replace element names with texts from a .resx dictionary beside the pool. LoadModel
 * opens a single forward-only XmlReader and descends through nested GoTo calls. Each level scans
 * forward to the end tag of its parent element and hands every matching child element to a
 * ReadAction, which reads the attributes and may start a deeper GoTo. Parent handlers store what
 * they created in the m_Current* fields so child handlers can attach their results to it, which
 * ties the reader to document order. A failure during construction or reading is kept as the load
 * error, and LoadModel then returns null; SymConSchemaPool checks GetLoadError after a null model.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Resources;
using System.IO;

using log4net;

/// <summary>
/// Class SymConReader to read a pool model from an XML file, which conforms to its XML schema.
/// </summary>
sealed class SymConReader {
	static readonly ILog s_Log = LogManager.GetLogger ( typeof ( SymConReader ) );

	/// <summary>
	/// Target namespace under which the schema file is added to the schema set in
	/// InitSchemaFilters.
	/// </summary>
	public static string schemaNamespace = "http://schemas.example/2006/SymCon/Pool.ns";
	/// <summary>
	/// File name of the XSD, combined with the schema directory passed to the constructors.
	/// </summary>
	public static string schemaFileName = "SymConSchemaPool.xsd";

	/// <summary>
	/// Null unless a construction or load step threw, in which case it holds that step's exception;
	/// later steps check it and skip, so the first error is the one kept.
	/// </summary>
	public Exception GetLoadError () { return this.m_Error; }
	void SetError ( Exception error ) { this.m_Error = error; }

	/// <summary>
	/// Also loads translated names: after the two-argument constructor succeeds, it reads the
	/// resource dictionary &lt;pool&gt;.Resource.&lt;code&gt;.resx from the pool's directory, so
	/// dir/Pool.xml with code ABCD gives dir/Pool.Resource.ABCD.resx. A missing or unreadable file,
	/// or a repeated key (Dictionary.Add throws), becomes the load error, and LoadModel then
	/// returns null.
	/// </summary>
	public SymConReader ( string strFilenamePool, string schemaBaseDir, string airportICAOcode )
		: this ( strFilenamePool, schemaBaseDir ) {
		// The dictionary is skipped when the schema could not be compiled, so the schema error is
		// the one kept.
		if ( this.GetLoadError () == null ) {
			try {
				string strFilenameResourceDict = Path.Combine ( Path.GetDirectoryName ( strFilenamePool ), ( Path.GetFileNameWithoutExtension ( strFilenamePool ) + ".Resource." + airportICAOcode + ".resx" ) );
				this.m_resourceDict = new Dictionary<string, string> ();
				ResXResourceReader rsxr = new ResXResourceReader ( strFilenameResourceDict );
				foreach ( System.Collections.DictionaryEntry d in rsxr ) {
					// Keys and values are stored as strings; Resource looks entries up by resource
					// key or by element name.
					this.m_resourceDict.Add ( d.Key.ToString (), d.Value.ToString () );
				}
				rsxr.Close ();
			} catch ( Exception x ) {
				this.SetError ( x );
			}
		}
	}

	/// <summary>
	/// Stores the pool path and builds the validating reader settings; nothing is read from the
	/// pool file until LoadModel. Without the dictionary step m_resourceDict stays null and
	/// Resource returns element names unchanged.
	/// </summary>
	public SymConReader ( string strFilenamePool, string schemaBaseDir ) {
		this.m_Filename = strFilenamePool;
		this.SetError ( null );
		this.InitSchemaFilters ( schemaBaseDir );
	}

	/// <summary>
	/// Compiles the XSD into a schema set and builds reader settings that validate against it. A
	/// missing or invalid schema throws from Add or Compile and is kept as the load error;
	/// m_Settings then stays unset, but LoadModel checks the error before it would use them.
	/// </summary>
	void InitSchemaFilters ( string schemaBaseDir ) {
		try {
			string schemaFile = Path.Combine ( schemaBaseDir, schemaFileName );

			XmlSchemaSet schemaSet = new XmlSchemaSet ();
			schemaSet.Add ( schemaNamespace, schemaFile );
			schemaSet.Compile ();

			this.m_Settings = new XmlReaderSettings ();
			this.m_Settings.IgnoreComments = false;
			// Whitespace-only text is not reported; comments and processing instructions still
			// are, and the GoTo loops pass over them because they act only on Element and
			// EndElement nodes.
			this.m_Settings.IgnoreWhitespace = true;
			this.m_Settings.IgnoreProcessingInstructions = false;
			this.m_Settings.Schemas.Add ( schemaSet );
			// With schema validation and no event handler, a document that breaks the schema
			// throws XmlSchemaValidationException during Read, which LoadModel's catch turns into
			// the load error.
			this.m_Settings.ValidationType = ValidationType.Schema;
		} catch ( Exception x ) {
			this.SetError ( x );
		}
	}

	/// <summary>
	/// Reads the pool file and returns its model. The result is null when construction failed,
	/// reading threw, or the root element lacks any of its three required attributes. With
	/// getDetailsOnly true only the root's attributes are read and none of the child sections are
	/// visited.
	/// </summary>
	public ModuleModel LoadModel ( bool getDetailsOnly ) {
		this.m_detailsOnly = getDetailsOnly;

		// A construction error stops here, before the possibly unset m_Settings is used.
		if ( this.GetLoadError () != null ) {
			s_Log.Info ( "Pool not read, as internal error reported:" );
			return null;
		}

		if ( s_Log.IsInfoEnabled ) {
			s_Log.Info ( "Reading " + this.m_Filename );
		}

		try {
			// The reader is kept in a field so every handler and helper works on the same cursor;
			// the using block disposes it also when an exception escapes.
			using ( this.m_XReader = XmlReader.Create ( this.m_Filename, this.m_Settings ) ) {
				// Scans from the document start to the root element named by
				// StringTable.LookupText01 and runs the handler on it. Using that name as both
				// from-tag and target works because the inner dispatch GoTo stops on the root's
				// end tag, which this outer loop then also recognises and stops at.
				this.GoTo ( StringTable.LookupText01, StringTable.LookupText01, delegate () {
					IDictionary<string, string> attrsOfCurrElement = this.GetAttrsOfCurrElement ();

					string strName = null;
					attrsOfCurrElement.TryGetValue ( StringTable.LookupText48, out strName );
					string strAuthor = null;
					attrsOfCurrElement.TryGetValue ( StringTable.LookupText49, out strAuthor );
					string strCreatedOn = null;
					attrsOfCurrElement.TryGetValue ( StringTable.LookupText51, out strCreatedOn );

					// Without all three attributes no pool is created, nothing below runs, and
					// m_CurrentPool is returned as it is, which is null for a fresh reader.
					if ( strName != null && strAuthor != null && strCreatedOn != null ) {
						this.m_CurrentPool = this.PoolCreate ( Vis.Lotse.SymConSchemas.SymConSchemaPool.s_DefaultSchema, strName, strAuthor, strCreatedOn );

						if ( this.m_detailsOnly == false ) {
							string strFrom = StringTable.LookupText01;
							// Handler table of alternating element name and ReadAction; the
							// dispatch GoTo turns it into a dictionary, so an odd length or a
							// repeated name throws there. Sections may come in any order, except
							// that enums must be read before any type group whose member bindings
							// refer to them.
							object[] strHandler = new object[] {
								StringTable.LookupText02,				new ReadAction (
									delegate () {
										// Each scope element needs a name and a limit; its type
										// comes from Resource, and its entries are read into
										// m_CurrentScope by ReadScopeEntry.
										this.GoTo ( StringTable.LookupText02, StringTable.LookupText03, delegate () {
											IDictionary<string,string> attrsScope = this.GetAttrsOfCurrElement ();
											string strScopeName = null;
											string strScopeType = null;
											string strScopeKey = string.Empty;
											this.AttrsElement ( attrsScope, out strScopeName, out strScopeType, out strScopeKey );
											string strLimit = null;
											attrsScope.TryGetValue ( StringTable.LookupText62, out strLimit );

											if ( strScopeName != null && strLimit != null ) {
												strScopeType = this.Resource ( strScopeName, strScopeKey );
												this.m_CurrentScope = new ScopeNode ( strScopeName, strScopeType, strLimit, strScopeKey );
												// Add throws on a repeated scope name, which aborts
												// the whole load.
												this.m_CurrentPool.GetScopes ().Add ( strScopeName, this.m_CurrentScope );
												this.GoTo ( StringTable.LookupText03, StringTable.LookupText04, this.ReadScopeEntry );
											}
										}
										);
									}
								),
								StringTable.LookupText05,				new ReadAction ( this.ReadAliases ),
								StringTable.LookupText18,				new ReadAction (
									delegate () {
										// Three nested levels follow: attribute sources, their
										// groups and their session records. Each level stores what
										// it created in an m_Current* field so the level below can
										// attach to it.
										this.GoTo ( StringTable.LookupText18, StringTable.LookupText19, delegate () {
											IDictionary<string,string> attrsSource = this.GetAttrsOfCurrElement ();
											string strSourceName = null;
											attrsSource.TryGetValue ( StringTable.LookupText52, out strSourceName );

											if ( strSourceName != null ) {
												AttributeSource source = new AttributeSource ( strSourceName );
												// Sources are registered in the pool's event table
												// under their name; a repeated name throws.
												this.m_CurrentPool.GetEvents ().Add ( strSourceName, source );
												this.m_CurrentAttributeSource = source;

												this.GoTo ( StringTable.LookupText19, StringTable.LookupText20, delegate () {
													IDictionary<string,string> attrsGroup = this.GetAttrsOfCurrElement ();
													string strGroupName = null;
													attrsGroup.TryGetValue ( StringTable.LookupText52, out strGroupName );

													if ( strGroupName != null && this.m_CurrentAttributeSource != null ) {
														AttributeGroup group = new AttributeGroup ( strGroupName );
														this.m_CurrentAttributeSource.GetAttributeGroups ().Add ( strGroupName, group );
														this.m_CurrentAttributeGroup = group;

														this.GoTo ( StringTable.LookupText20, StringTable.LookupText21, delegate () {
															SessionRecord session;
															IDictionary<string,string> attrsSession = this.GetAttrsOfCurrElement ();
															string strSessionName = null;
															string strSessionType = null;
															string strTemplate, strKeys;
															string strSessionKey = string.Empty;
															this.AttrsElement ( attrsSession, out strSessionName, out strSessionType, out strSessionKey );
															// Resource gives the translated name, or the name
															// itself, and this becomes the session type.
															strSessionType = this.Resource ( strSessionName, strSessionKey );
															strTemplate = null;
															attrsSession.TryGetValue ( StringTable.LookupText45, out strTemplate );
															string strVersion = null;
															attrsSession.TryGetValue ( StringTable.LookupText47, out strVersion );
															strKeys = null;
															attrsSession.TryGetValue ( StringTable.LookupText46, out strKeys );

															// A session is built only with name, type, template
															// and version present; otherwise the element and its
															// scopes are passed over.
															if ( strSessionName != null && strSessionType != null && strTemplate != null && strVersion != null ) {
																session = new SessionRecord ( strSessionName, strSessionType, strSessionKey );
																this.m_CurrentSession = session;
																session.SetIsEnabled ( this.GetIsEnabledAttr ( attrsSession ) );
																session.SetIsVisible ( this.GetIsVisibleAttr ( attrsSession ) );
																// The shared flag and text getters feed differently
																// named setters here: the use-for-status flag
																// becomes IsLocked and the status-connection text
																// becomes the title.
																session.SetIsLocked ( this.GetUseForStatusAttr ( attrsSession ) );
																session.SetIsReadOnly ( this.GetIsReadOnlyAttr ( attrsSession ) );
																session.SetTitle ( this.GetStatusConnectionAttr ( attrsSession ) );
																session.SetDescription ( this.GetDescriptionAttr ( attrsSession ) );
																session.SetTemplate ( strTemplate );
																// Convert.ToUInt32 throws on non-numeric or negative
																// text, which aborts the whole load.
																session.SetVersion ( Convert.ToUInt32 ( strVersion ) );
																// Without a keys attribute, or with an empty one,
																// the template is split instead. Example: keys "a|b"
																// adds a and b; no keys and template "t" adds t;
																// "a||b" adds a, an empty key, and b.
																if ( string.IsNullOrEmpty ( strKeys ) ) {
																	strKeys = strTemplate;
																}
																string[] keys = strKeys.Split ( new char[] { '|' } );
																foreach ( string strKey in keys ) {
																	session.GetKeys ().Add ( strKey );
																}
																if ( this.m_CurrentAttributeGroup != null ) {
																	this.m_CurrentAttributeGroup.GetRecords ().Add ( session );
																}
																// Scopes inside the session are read by
																// ReadSessionScope into the session's item list.
																this.GoTo ( StringTable.LookupText21, StringTable.LookupText22, this.ReadSessionScope );
															}
														}
														);
													}
												}
												);
											}
										}
										);
									}
								),
								StringTable.LookupText07,				new ReadAction ( this.ReadFields ),
								StringTable.LookupText09,				new ReadAction ( this.ReadEnums ),
								StringTable.LookupText31,				new ReadAction ( this.ReadPatternSets ),
								StringTable.LookupText12,				new ReadAction (
									delegate () {
										this.GoTo ( StringTable.LookupText12, StringTable.LookupText13, this.ReadTypeGroup );
									}
								)
							};

							// Consumes all children of the root up to its end tag. Elements not in
							// the table are passed over with a debug message, but their
							// descendants are still scanned for names in the table.
							this.GoTo ( strFrom, strHandler );
						}
					}
				}
				);
			}
		} catch ( Exception x ) {
			// Any exception while reading, including schema validation, repeated names and number
			// conversion, discards the partly built pool.
			this.m_CurrentPool = null;
			this.SetError ( x );
			s_Log.Error ( "Invalid SymCon Schema Reading File Error. Invalid pool file name? File Name: " + this.m_Filename, x );
		}
		return this.m_CurrentPool;
	}

	/// <summary>
	/// Scans forward until the end tag of strFromTagName, calling handler on every element named
	/// strTagName at any depth. The current node is tested before the first Read, so a caller
	/// already standing on a matching start tag has it handled. Callers stand on the start tag of
	/// strFromTagName; an empty element (&lt;x/&gt;) has no end tag, and the scan would run on past
	/// it, which is why ReadEnum and ReadSessionScope check IsEmptyElement first.
	/// </summary>
	void GoTo ( string strFromTagName, string strTagName, ReadAction handler ) {
		do {
			switch ( this.m_XReader.NodeType ) {
				case XmlNodeType.Element:
					if ( this.m_XReader.Name == strTagName ) {
						// After the handler the reader may sit on an attribute of this element
						// (GetAttrsOfCurrElement moves there) or on the end tag of a nested scan;
						// either way the next Read continues after it.
						handler ();
					}
					break;
			}
			// A nested GoTo that stopped on an end tag of the same name also meets this test, so
			// both loops stop on that one end tag.
			if ( this.m_XReader.NodeType == XmlNodeType.EndElement && this.m_XReader.Name == strFromTagName ) {
				this.GoOutFromChild ( this.m_XReader.Name );
				break;
			}
		} while ( this.m_XReader.Read () );
	}

	/// <summary>
	/// Dispatching variant: reads forward until the end tag of strFromTagName and runs the action
	/// registered for each element name it meets. Unlike the other overload it calls Read before
	/// testing, so the start tag the caller stands on is never dispatched itself.
	/// </summary>
	void GoTo ( string strFromTagName, object[] ahandler ) {
		object[] unhandledParts;
		object[] proceedingParts;
		object[] proceededParts;
		Dictionary<string, ReadAction> dictHandler;
		int i;
		string strNodeName;

		ReadAction act;

		dictHandler = new Dictionary<string, ReadAction> ();
		for ( i = 0; i < ahandler.Length; i += 2 ) {
			dictHandler.Add ( ( string ) ahandler [ i ], ( ReadAction ) ahandler [ i + 1 ] );
		}
		while ( this.m_XReader.Read () ) {
			XmlNodeType nodeType = this.m_XReader.NodeType;
			if ( nodeType == XmlNodeType.Element ) {
				strNodeName = this.m_XReader.Name;
				if ( dictHandler.TryGetValue ( strNodeName, out act ) ) {
					// Debug messages are only assembled when debug logging is on, sparing the
					// string work otherwise.
					if ( s_Log.IsDebugEnabled ) {
						proceedingParts = new object[ 6 ];
						proceedingParts [ 0 ] = "Proceeding element: ";
						proceedingParts [ 1 ] = strNodeName;
						proceedingParts [ 2 ] = ", Depth: ";
						proceedingParts [ 3 ] = this.m_XReader.Depth;
						proceedingParts [ 4 ] = ", Empty: ";
						proceedingParts [ 5 ] = this.m_XReader.IsEmptyElement;
						s_Log.Debug ( string.Concat ( proceedingParts ) );
					}
					act ();
					if ( s_Log.IsDebugEnabled ) {
						proceededParts = new object[ 8 ];
						proceededParts [ 0 ] = "Proceeded element: ";
						proceededParts [ 1 ] = strNodeName;
						proceededParts [ 2 ] = ", Instruction: ";
						proceededParts [ 3 ] = this.m_XReader.Name;
						proceededParts [ 4 ] = ", Depth: ";
						proceededParts [ 5 ] = this.m_XReader.Depth;
						proceededParts [ 6 ] = ", Empty: ";
						proceededParts [ 7 ] = this.m_XReader.IsEmptyElement;
						s_Log.Debug ( string.Concat ( proceededParts ) );
					}
				} else if ( s_Log.IsDebugEnabled ) {
					unhandledParts = new object[ 6 ];
					unhandledParts [ 0 ] = "No handler defined for element: ";
					unhandledParts [ 1 ] = strNodeName;
					unhandledParts [ 2 ] = ", Depth: ";
					unhandledParts [ 3 ] = this.m_XReader.Depth;
					unhandledParts [ 4 ] = ", Empty: ";
					unhandledParts [ 5 ] = this.m_XReader.IsEmptyElement;
					s_Log.Debug ( string.Concat ( unhandledParts ) );
				}
			}
			if ( this.m_XReader.NodeType == XmlNodeType.EndElement && this.m_XReader.Name == strFromTagName ) {
				this.GoOutFromChild ( this.m_XReader.Name );
				break;
			}
		}
	}

	ModuleModel PoolCreate ( string strDefault, string strName, string strAuthor, string strCreatedOn ) {
		return new ModuleModel ( strDefault, strName, strAuthor, strCreatedOn );
	}

	/// <summary>
	/// Adds one entry, which needs a name and a link attribute, to the scope that LoadModel's scope
	/// handler has just stored in m_CurrentScope; a repeated name in one scope throws and aborts
	/// the load.
	/// </summary>
	void ReadScopeEntry () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strLink = null;
		attrs.TryGetValue ( StringTable.LookupText61, out strLink );

		if ( strName != null && strLink != null ) {
			strType = this.Resource ( strName, strKey );
			LinkEntry entry = new LinkEntry ( strName, strType, strKey, strLink );
			this.m_CurrentScope.GetEntries ().Add ( strName, entry );
		}
	}

	/// <summary>
	/// Reads every alias element of the aliases section into the pool's alias table keyed by name.
	/// </summary>
	void ReadAliases () {
		this.GoTo ( StringTable.LookupText05, StringTable.LookupText06, delegate () {
			IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
			string strName = null;
			string strType = null;
			string strKey = string.Empty;
			this.AttrsElement ( attrs, out strName, out strType, out strKey );

			if ( strName != null ) {
				strType = this.Resource ( strName, strKey );
				TypeAlias alias = new TypeAlias ( strName, strType, strKey );
				this.m_CurrentPool.GetAliases ().Add ( strName, alias );
			}
		}
		);
	}

	/// <summary>
	/// Reads one scope of the current session: the name is required, a missing or empty limit
	/// becomes the empty string, and the scope gets no type or resource key. Its entries carry only
	/// a name.
	/// </summary>
	void ReadSessionScope () {
		string strLimit;
		IDictionary<string, string> attrs;
		string strName;
		ScopeNode scope;
		// Taken before GetAttrsOfCurrElement, because once the reader stands on an attribute
		// IsEmptyElement reports false.
		bool bEmpty = this.m_XReader.IsEmptyElement;
		attrs = this.GetAttrsOfCurrElement ();
		strName = null;
		attrs.TryGetValue ( StringTable.LookupText52, out strName );
		strLimit = null;
		attrs.TryGetValue ( StringTable.LookupText62, out strLimit );
		if ( string.IsNullOrEmpty ( strLimit ) ) {
			strLimit = string.Empty;
		}

		if ( strName != null && strLimit != null ) {
			scope = new ScopeNode ( strName, string.Empty, strLimit, string.Empty );
			this.m_CurrentScope = scope;
			// The scope goes into m_CurrentSession, which the session handler in LoadModel set
			// just before starting this scan.
			if ( this.m_CurrentAttributeSource != null ) {
				this.m_CurrentSession.GetItems ().Add ( scope );
				// An empty scope element has no end tag, so the entry scan is only started for a
				// non-empty one.
				if ( bEmpty == false ) {
					this.GoTo ( StringTable.LookupText22, StringTable.LookupText23, delegate () {
						IDictionary<string, string> attrsEntry = this.GetAttrsOfCurrElement ();
						string strEntryName = null;
						attrsEntry.TryGetValue ( StringTable.LookupText52, out strEntryName );

						if ( strEntryName != null ) {
							LinkEntry entry = new LinkEntry ( strEntryName, string.Empty, string.Empty, string.Empty );
							if ( this.m_CurrentScope != null ) {
								this.m_CurrentScope.GetEntries ().Add ( strEntryName, entry );
							}
						}
					}
					);
				}
			}
		}
	}

	void ReadFields () {
		this.GoTo ( StringTable.LookupText07, StringTable.LookupText08, this.ReadField );
	}

	/// <summary>
	/// A field needs name, minimum and maximum. The bounds go through Convert.ToInt32, so a
	/// non-numeric bound throws and aborts the load instead of skipping the field; min "0" and max
	/// "255" give 0 and 255.
	/// </summary>
	void ReadField () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strMin = null;
		attrs.TryGetValue ( StringTable.LookupText55, out strMin );
		string strMax = null;
		attrs.TryGetValue ( StringTable.LookupText56, out strMax );

		if ( strName != null && strMin != null && strMax != null ) {
			int nMin = Convert.ToInt32 ( strMin );
			int nMax = Convert.ToInt32 ( strMax );
			strType = this.Resource ( strName, strKey );
			FieldDefinition field = new FieldDefinition ( strName, strType, strKey, nMin, nMax );
			this.m_CurrentPool.GetFields ().Add ( strName, field );
		}
	}

	/// <summary>
	/// Returns the display text for an element. With a dictionary, it looks up the resource key, or
	/// the name when the key is null or empty; without a dictionary, or on a miss, it returns the
	/// name. Example: name Speed, key K1, and a dictionary without K1 give Speed.
	/// </summary>
	string Resource ( string strName, string strResourceKey ) {
		string strResult = strName;

		if ( this.m_resourceDict != null ) {
			string strLookup = strName;

			if ( string.IsNullOrEmpty ( strResourceKey ) == false ) {
				strLookup = strResourceKey;
			}

			// TryGetValue leaves null on a miss, so the name has to be put back.
			if ( this.m_resourceDict.TryGetValue ( strLookup, out strResult ) == false ) {
				strResult = strName;
			}
		}

		return strResult;
	}

	/// <summary>
	/// Reads the name, reference and resource-key attributes shared by most elements. Each out
	/// value is null when its attribute is absent, including the resource key whatever the caller
	/// assigned before; Resource treats null and empty keys alike.
	/// </summary>
	void AttrsElement ( IDictionary<string, string> attrsElement, out string strName, out string strReference, out string strResourceKey ) {
		strName = null;
		strReference = null;
		attrsElement.TryGetValue ( StringTable.LookupText52, out strName );
		attrsElement.TryGetValue ( StringTable.LookupText53, out strReference );
		attrsElement.TryGetValue ( StringTable.LookupText54, out strResourceKey );
	}

	void ReadEnums () {
		this.GoTo ( StringTable.LookupText09, StringTable.LookupText10, this.ReadEnum );
	}

	/// <summary>
	/// Creates the enum in the pool and, for a non-empty element, reads its constants;
	/// m_CurrentEnum is what ReadEnumConstant adds to. A non-numeric value throws and aborts the
	/// load.
	/// </summary>
	void ReadEnum () {
		string strName;
		IDictionary<string, string> attrs;
		string strType, strKey, strValue;
		bool bEmpty = this.m_XReader.IsEmptyElement;
		attrs = this.GetAttrsOfCurrElement ();
		strName = null;
		strType = null;
		strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		strValue = null;
		attrs.TryGetValue ( StringTable.LookupText57, out strValue );

		if ( strName != null && strValue != null ) {
			int nValue = Convert.ToInt32 ( strValue );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentEnum = new EnumDefinition ( strName, strType, strKey, nValue );
			this.m_CurrentPool.GetEnums ().Add ( strName, this.m_CurrentEnum );
			if ( bEmpty == false ) {
				this.GoTo ( StringTable.LookupText10, StringTable.LookupText11, this.ReadEnumConstant );
			}
		}
	}

	/// <summary>
	/// Adds one constant to m_CurrentEnum; it needs a name and a numeric value, and a repeated
	/// constant name in one enum throws.
	/// </summary>
	void ReadEnumConstant () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strValue = null;
		attrs.TryGetValue ( StringTable.LookupText57, out strValue );

		if ( strName != null && strValue != null ) {
			int nValue = Convert.ToInt32 ( strValue );
			strType = this.Resource ( strName, strKey );
			ConstantEntry constant = new ConstantEntry ( strName, strType, strKey, nValue );
			if ( this.m_CurrentEnum != null ) {
				this.m_CurrentEnum.GetEnumMembers ().Add ( strName, constant );
			}
		}
	}

	/// <summary>
	/// The pattern section holds two kinds of element, and each becomes an IPatternSet in the
	/// pool's single pattern-set table under its name, so an object binding and a pattern expander
	/// may not share a name.
	/// </summary>
	void ReadPatternSets () {
		string strFrom = StringTable.LookupText31;
		object[] handlers = new object[] {
			StringTable.LookupText32,				new ReadAction ( this.ReadObjectBinding ),
			StringTable.LookupText34,				new ReadAction (
				delegate () {
					IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
					string strName = null;
					attrs.TryGetValue ( StringTable.LookupText52, out strName );

					if ( strName != null ) {
						this.m_CurrentPatternSet = new PatternExpander ( strName );
						this.m_CurrentPool.GetPatternSets ().Add ( strName, this.m_CurrentPatternSet );
						// The pattern elements of this expander are read by ReadPattern into
						// m_CurrentPatternSet.
						this.GoTo ( StringTable.LookupText34, StringTable.LookupText35, this.ReadPattern );
					}
				}
			)
		};
		this.GoTo ( strFrom, handlers );
	}

	/// <summary>
	/// Creates an object binding and adds the name attribute of each of its pattern elements to it
	/// through the shared m_CurrentPatternSet.
	/// </summary>
	void ReadObjectBinding () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		attrs.TryGetValue ( StringTable.LookupText52, out strName );

		if ( strName != null ) {
			this.m_CurrentPatternSet = new ObjectBinding ( strName );
			this.m_CurrentPool.GetPatternSets ().Add ( strName, this.m_CurrentPatternSet );
			this.GoTo ( StringTable.LookupText32, StringTable.LookupText33, delegate () {
				if ( this.m_CurrentPatternSet != null ) {
					IDictionary<string, string> attrsPattern = this.GetAttrsOfCurrElement ();
					string strPattern = null;
					attrsPattern.TryGetValue ( StringTable.LookupText52, out strPattern );
					if ( strPattern != null ) {
						this.m_CurrentPatternSet.AddPattern ( strPattern );
					}
				}
			}
			);
		}
	}

	/// <summary>
	/// Adds one pattern to the pattern set created last; a pattern element without a name is
	/// skipped.
	/// </summary>
	void ReadPattern () {
		if ( this.m_CurrentPatternSet != null ) {
			IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
			string strPattern = null;
			attrs.TryGetValue ( StringTable.LookupText52, out strPattern );
			if ( strPattern != null ) {
				this.m_CurrentPatternSet.AddPattern ( strPattern );
			}
		}
	}

	/// <summary>
	/// Starts a type group: fresh declaration and namespace tables are registered in the pool under
	/// the group name and become the tables that ReadNamespace and AddDeclaration fill.
	/// </summary>
	void ReadTypeGroup () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		attrs.TryGetValue ( StringTable.LookupText52, out strName );

		if ( strName != null ) {
			this.m_CurrentDeclarations = new Dictionary<string, Declaration> ();
			this.m_CurrentNamespaces = new Dictionary<string, NamespaceNode> ();
			this.m_CurrentPool.GetTypesByName ().Add ( strName, this.m_CurrentDeclarations );
			this.m_CurrentPool.GetNamespaces ().Add ( strName, this.m_CurrentNamespaces );
			this.GoTo ( StringTable.LookupText13, StringTable.LookupText14, this.ReadNamespace );
		}
	}

	/// <summary>
	/// Reads one namespace of the current type group, with an optional detail attribute, then
	/// dispatches its nested namespaces and the four declaration kinds.
	/// </summary>
	void ReadNamespace () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );

		if ( strName != null && this.m_CurrentDeclarations != null ) {
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentNamespace = new NamespaceNode ( strName, strType, strKey, strDetail );
			// Namespace names must be unique within a type group, since Add throws on a repeat.
			this.m_CurrentNamespaces.Add ( strName, this.m_CurrentNamespace );
			string strFrom = StringTable.LookupText14;
			object[] handlers = new object[] {
				StringTable.LookupText15,				new ReadAction ( this.ReadNestedNamespace ),
				StringTable.LookupText16,				new ReadAction ( this.ReadSimpleDeclaration ),
				StringTable.LookupText24,				new ReadAction ( this.ReadPlainDeclaration ),
				StringTable.LookupText26,				new ReadAction ( this.ReadIndexedDeclaration ),
				StringTable.LookupText28,				new ReadAction ( this.ReadSizedDeclaration )
			};
			this.GoTo ( strFrom, handlers );
		}
	}

	/// <summary>
	/// Reads a namespace nested in the current one. Declarations read inside it are recorded in
	/// both namespaces and in the group until GoOutFromChild clears m_CurrentNestedNamespace at its
	/// end tag. Its own handler table has no entry for deeper nesting.
	/// </summary>
	void ReadNestedNamespace () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );

		if ( strName != null && this.m_CurrentNamespace != null ) {
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentNestedNamespace = new NamespaceNode ( strName, strType, strKey, strDetail );
			this.m_CurrentNamespace.GetNestedNodes ().Add ( this.m_CurrentNestedNamespace.Name, this.m_CurrentNestedNamespace );
			string strFrom = StringTable.LookupText15;
			object[] handlers = new object[] {
				StringTable.LookupText16,				new ReadAction ( this.ReadSimpleDeclaration ),
				StringTable.LookupText24,				new ReadAction ( this.ReadPlainDeclaration ),
				StringTable.LookupText26,				new ReadAction ( this.ReadIndexedDeclaration ),
				StringTable.LookupText28,				new ReadAction ( this.ReadSizedDeclaration )
			};
			this.GoTo ( strFrom, handlers );
		}
	}

	/// <summary>
	/// Simple declarations read member bindings, which refer to enum constants by name.
	/// </summary>
	void ReadSimpleDeclaration () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strKind = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText36, out strKind );

		if ( strName != null && this.m_CurrentDeclarations != null ) {
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentDeclaration = new SimpleDeclaration ( strName, strType, strKey, this.GetTypeAttr ( attrs ), strKind, strDetail );
			this.AddDeclaration ( this.m_CurrentDeclaration, strName );
			this.GoTo ( StringTable.LookupText16, StringTable.LookupText17, this.ReadMemberBinding );
		}
	}

	/// <summary>
	/// Registers a declaration in the group table, in the current namespace and, inside a nested
	/// namespace, in that one too. A name must be unique across the whole type group, because the
	/// group table throws on a repeat.
	/// </summary>
	void AddDeclaration ( Declaration declaration, string strName ) {
		this.m_CurrentDeclarations.Add ( strName, declaration );
		this.m_CurrentNamespace.GetTypes ().Add ( strName, declaration );
		if ( this.m_CurrentNestedNamespace != null ) {
			this.m_CurrentNestedNamespace.GetTypes ().Add ( strName, declaration );
		}
	}

	/// <summary>
	/// Plain declarations read version-info members.
	/// </summary>
	void ReadPlainDeclaration () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strKind = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText36, out strKind );

		if ( strName != null && this.m_CurrentDeclarations != null ) {
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentDeclaration = new PlainDeclaration ( strName, strType, strKey, this.GetTypeAttr ( attrs ), strKind, strDetail );
			this.AddDeclaration ( this.m_CurrentDeclaration, strName );
			this.GoTo ( StringTable.LookupText24, StringTable.LookupText25, this.ReadVersionInfo );
		}
	}

	/// <summary>
	/// Indexed declarations carry numeric bounds (Convert.ToInt32, so non-numeric text throws) and
	/// read member definitions.
	/// </summary>
	void ReadIndexedDeclaration () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strMin = null;
		attrs.TryGetValue ( StringTable.LookupText55, out strMin );
		string strMax = null;
		attrs.TryGetValue ( StringTable.LookupText56, out strMax );
		string strKind = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText36, out strKind );

		if ( strName != null && strMin != null && strMax != null && this.m_CurrentDeclarations != null ) {
			int nMin = Convert.ToInt32 ( strMin );
			int nMax = Convert.ToInt32 ( strMax );
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentDeclaration = new IndexedDeclaration ( strName, strType, strKey, nMin, nMax, this.GetTypeAttr ( attrs ), strKind, strDetail );
			this.AddDeclaration ( this.m_CurrentDeclaration, strName );
			this.GoTo ( StringTable.LookupText26, StringTable.LookupText27, this.ReadMemberDefinition );
		}
	}

	/// <summary>
	/// Sized declarations carry bounds like indexed ones and read type definitions, each of which
	/// collects session snapshots through ReadTypeMember.
	/// </summary>
	void ReadSizedDeclaration () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strMin = null;
		attrs.TryGetValue ( StringTable.LookupText55, out strMin );
		string strMax = null;
		attrs.TryGetValue ( StringTable.LookupText56, out strMax );
		string strKind = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText36, out strKind );

		if ( strName != null && strMin != null && strMax != null && this.m_CurrentDeclarations != null ) {
			int nMin = Convert.ToInt32 ( strMin );
			int nMax = Convert.ToInt32 ( strMax );
			string strDetail = string.Empty;
			attrs.TryGetValue ( StringTable.LookupText37, out strDetail );
			strType = this.Resource ( strName, strKey );
			this.m_CurrentDeclaration = new SizedDeclaration ( strName, strType, strKey, nMin, nMax, this.GetTypeAttr ( attrs ), strKind, strDetail );
			this.AddDeclaration ( this.m_CurrentDeclaration, strName );
			this.GoTo ( StringTable.LookupText28, StringTable.LookupText29, delegate () {
				IDictionary<string, string> attrsType = this.GetAttrsOfCurrElement ();
				string strTypeName = null;
				attrsType.TryGetValue ( StringTable.LookupText52, out strTypeName );

				if ( strTypeName != null && this.m_CurrentDeclaration != null ) {
					TypeDefinition typeDef = new TypeDefinition ( strTypeName );
					// The four flag getters and two text getters map in this order onto the
					// public, static, read-only, internal, declaring-name and base-name setters.
					typeDef.SetPublic ( this.GetIsEnabledAttr ( attrsType ) );
					typeDef.SetStatic ( this.GetIsVisibleAttr ( attrsType ) );
					typeDef.SetReadOnly ( this.GetUseForStatusAttr ( attrsType ) );
					typeDef.SetInternal ( this.GetIsReadOnlyAttr ( attrsType ) );
					typeDef.SetDeclaringName ( this.GetStatusConnectionAttr ( attrsType ) );
					typeDef.SetBaseName ( this.GetDescriptionAttr ( attrsType ) );
					// m_CurrentMember is how ReadTypeMember finds the definition its snapshots
					// belong to.
					this.m_CurrentMember = typeDef;
					this.m_CurrentDeclaration.GetMembers ().Add ( typeDef );
					this.GoTo ( StringTable.LookupText29, StringTable.LookupText30, this.ReadTypeMember );
					// Returning skips the warning, which is only for a type element without a name
					// or without a current declaration.
					return;
				}
				if ( s_Log.IsWarnEnabled ) {
					s_Log.Warn ( ResourceStringLoader.GetString ( 1387524720 ) );
				}
			}
			);
		}
	}

	/// <summary>
	/// Binds a member to an existing enum constant. Both the enum (looked up in the pool) and the
	/// constant (in that enum) must already have been read, so the enums section must come before
	/// the type group in the file. A miss logs a warning and the member is skipped.
	/// </summary>
	void ReadMemberBinding () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		MemberBinding binding;
		string strEnumName;
		string strName = null;
		string strConstantName;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		strEnumName = null;
		attrs.TryGetValue ( StringTable.LookupText10, out strEnumName );
		strConstantName = null;
		attrs.TryGetValue ( StringTable.LookupText11, out strConstantName );

		if ( strName != null && strEnumName != null && strConstantName != null && this.m_CurrentDeclaration != null ) {
			EnumDefinition enumDef = null;
			if ( this.m_CurrentPool.GetEnums ().TryGetValue ( strEnumName, out enumDef ) ) {
				ConstantEntry constant = null;
				if ( enumDef.GetEnumMembers ().TryGetValue ( strConstantName, out constant ) ) {
					strType = this.Resource ( strName, strKey );
					binding = new MemberBinding ( strName, enumDef, constant, strType, strKey );
					binding.SetIsEnabled ( this.GetIsEnabledAttr ( attrs ) );
					binding.SetIsVisible ( this.GetIsVisibleAttr ( attrs ) );
					binding.SetUseForStatus ( this.GetUseForStatusAttr ( attrs ) );
					binding.SetIsReadOnly ( this.GetIsReadOnlyAttr ( attrs ) );
					binding.SetStatusConnectionAttribute ( this.GetStatusConnectionAttr ( attrs ) );
					binding.SetDescription ( this.GetDescriptionAttr ( attrs ) );
					// Signature, attributes, kind and token are read from further attributes by
					// ApplyCommonAttrs.
					this.ApplyCommonAttrs ( binding, attrs );
					this.m_CurrentDeclaration.GetMembers ().Add ( binding );
					return;
				}
				if ( s_Log.IsWarnEnabled ) {
					s_Log.Warn ( strConstantName + ResourceStringLoader.GetString ( 1387524549 ) + strEnumName );
					return;
				}
			} else if ( s_Log.IsWarnEnabled ) {
				s_Log.Warn ( strEnumName + ResourceStringLoader.GetString ( 1387524600 ) );
			}
		}
	}

	/// <summary>
	/// A version info needs a name and three numeric parts. Missing attributes or no current
	/// declaration log a warning, while a part that fails int.TryParse skips the member without a
	/// message.
	/// </summary>
	void ReadVersionInfo () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		VersionInfo info;
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strFirst = null;
		attrs.TryGetValue ( StringTable.LookupText58, out strFirst );
		string strSecond = null;
		attrs.TryGetValue ( StringTable.LookupText59, out strSecond );
		string strThird = null;
		attrs.TryGetValue ( StringTable.LookupText60, out strThird );

		if ( strName != null && strFirst != null && strSecond != null && strThird != null && this.m_CurrentDeclaration != null ) {
			bool bFirst, bSecond, bThird;
			int nFirst;
			bFirst = int.TryParse ( strFirst, out nFirst );
			int nSecond;
			bSecond = int.TryParse ( strSecond, out nSecond );
			int nThird;
			bThird = int.TryParse ( strThird, out nThird );
			if ( bFirst && bSecond && bThird ) {
				strType = this.Resource ( strName, strKey );
				info = new VersionInfo ( strName, nFirst, nSecond, nThird, strType, strKey );
				info.SetIsEnabled ( this.GetIsEnabledAttr ( attrs ) );
				info.SetIsVisible ( this.GetIsVisibleAttr ( attrs ) );
				info.SetUseForStatus ( this.GetUseForStatusAttr ( attrs ) );
				info.SetIsReadOnly ( this.GetIsReadOnlyAttr ( attrs ) );
				info.SetStatusConnectionAttribute ( this.GetStatusConnectionAttr ( attrs ) );
				info.SetDescription ( this.GetDescriptionAttr ( attrs ) );
				this.ApplyCommonAttrs ( info, attrs );
				this.m_CurrentDeclaration.GetMembers ().Add ( info );
			}
		} else if ( s_Log.IsWarnEnabled ) {
			s_Log.Warn ( ResourceStringLoader.GetString ( 1387524587 ) );
		}
	}

	/// <summary>
	/// Like ReadVersionInfo, but through valuesOccurs an unparsable part becomes -1 instead of
	/// skipping the member; parts "1", "x", "3" give 1, -1, 3.
	/// </summary>
	void ReadMemberDefinition () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		MemberDefinition member;
		string strName = null;
		string strType = null;
		string strKey = string.Empty;
		this.AttrsElement ( attrs, out strName, out strType, out strKey );
		string strFirst = null;
		attrs.TryGetValue ( StringTable.LookupText58, out strFirst );
		string strSecond = null;
		attrs.TryGetValue ( StringTable.LookupText59, out strSecond );
		string strThird = null;
		attrs.TryGetValue ( StringTable.LookupText60, out strThird );

		if ( strName != null && strFirst != null && strSecond != null && strThird != null && this.m_CurrentDeclaration != null ) {
			bool bFirst, bSecond, bThird;
			int nFirst;
			bFirst = this.valuesOccurs ( strFirst, out nFirst );
			int nSecond;
			bSecond = this.valuesOccurs ( strSecond, out nSecond );
			int nThird;
			bThird = this.valuesOccurs ( strThird, out nThird );
			if ( bFirst && bSecond && bThird ) {
				strType = this.Resource ( strName, strKey );
				member = new MemberDefinition ( strName, nFirst, nSecond, nThird, strType, strKey );
				member.SetVirtual ( this.GetIsEnabledAttr ( attrs ) );
				member.SetAbstract ( this.GetIsVisibleAttr ( attrs ) );
				member.SetSealed ( this.GetUseForStatusAttr ( attrs ) );
				member.SetHidden ( this.GetIsReadOnlyAttr ( attrs ) );
				member.SetDocumentation ( this.GetStatusConnectionAttr ( attrs ) );
				member.SetRemarks ( this.GetDescriptionAttr ( attrs ) );
				this.ApplyCommonAttrs ( member, attrs );
				this.m_CurrentDeclaration.GetMembers ().Add ( member );
			}
		} else if ( s_Log.IsWarnEnabled ) {
			s_Log.Warn ( ResourceStringLoader.GetString ( 1387524538 ) );
		}
	}

	/// <summary>
	/// Adds a snapshot named by the lower-cased name attribute (invariant culture) to the type
	/// definition stored by ReadSizedDeclaration; if m_CurrentMember is not a TypeDefinition, a
	/// warning is logged instead.
	/// </summary>
	void ReadTypeMember () {
		IDictionary<string, string> attrs = this.GetAttrsOfCurrElement ();
		string strName = null;
		attrs.TryGetValue ( StringTable.LookupText52, out strName );
		TypeDefinition typeDef = this.m_CurrentMember as TypeDefinition;

		if ( strName != null && typeDef != null ) {
			SessionSnapshot snapshot = new SessionSnapshot ( strName.ToLowerInvariant () );
			typeDef.GetMembers ().Add ( snapshot );
			return;
		}
		if ( s_Log.IsWarnEnabled ) {
			s_Log.Warn ( ResourceStringLoader.GetString ( 1387524618 ) );
		}
	}

	/// <summary>
	/// Parses a count; text that int.TryParse rejects gives -1, and the result is true either way.
	/// Example: "5" gives 5, "" gives -1.
	/// </summary>
	bool valuesOccurs ( string strCount, out int nCount ) {
		bool bParsed = int.TryParse ( strCount, out nCount );
		if ( bParsed == false ) {
			nCount = -1;
			bParsed = true;
		}
		return bParsed;
	}

	/// <summary>
	/// Copies all attributes of the current element into a new dictionary by name. It leaves the
	/// reader on the last attribute rather than the element, which is why IsEmptyElement must be
	/// read first; an element without attributes leaves the reader in place and gives an empty
	/// dictionary.
	/// </summary>
	IDictionary<string, string> GetAttrsOfCurrElement () {
		IDictionary<string, string> attrs = new Dictionary<string, string> ();

		if ( this.m_XReader.MoveToFirstAttribute () ) {
			do {
				attrs.Add ( this.m_XReader.Name, this.m_XReader.Value );
			} while ( this.m_XReader.MoveToNextAttribute () );
		}
		return attrs;
	}

	/// <summary>
	/// Sets the four properties all member kinds share. Absent signature, attributes or kind
	/// attributes give null, since TryGetValue overwrites the initial value, and a token that is
	/// absent or fails Convert.ToUInt32 gives 0.
	/// </summary>
	void ApplyCommonAttrs ( ConMember member, IDictionary<string, string> attrs ) {
		string strSignature = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText49, out strSignature );
		string strAttributes = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText50, out strAttributes );
		string strKind = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText05, out strKind );
		uint nToken = 0u;
		string strToken = string.Empty;
		if ( attrs.TryGetValue ( StringTable.LookupText47, out strToken ) ) {
			try {
				nToken = Convert.ToUInt32 ( strToken );
			} catch ( Exception ) {
			}
		}
		member.SetSignature ( strSignature );
		member.SetAttributes ( strAttributes );
		member.SetKind ( strKind );
		member.SetToken ( nToken );
	}

	bool GetIsEnabledAttr ( IDictionary<string, string> attrs ) {
		return this.GetBoolAttr ( attrs, StringTable.LookupText38 );
	}

	bool GetIsVisibleAttr ( IDictionary<string, string> attrs ) {
		return this.GetBoolAttr ( attrs, StringTable.LookupText40 );
	}

	bool GetUseForStatusAttr ( IDictionary<string, string> attrs ) {
		return this.GetBoolAttr ( attrs, StringTable.LookupText41 );
	}

	bool GetIsReadOnlyAttr ( IDictionary<string, string> attrs ) {
		return this.GetBoolAttr ( attrs, StringTable.LookupText42 );
	}

	/// <summary>
	/// Empty, not null, when the attribute is absent; GetStatusConnectionAttr below works the same
	/// way.
	/// </summary>
	string GetDescriptionAttr ( IDictionary<string, string> attrs ) {
		string strValue = string.Empty;
		if ( attrs.TryGetValue ( StringTable.LookupText44, out strValue ) ) {
			return strValue;
		}
		return string.Empty;
	}

	string GetStatusConnectionAttr ( IDictionary<string, string> attrs ) {
		string strValue = string.Empty;
		if ( attrs.TryGetValue ( StringTable.LookupText43, out strValue ) ) {
			return strValue;
		}
		return string.Empty;
	}

	/// <summary>
	/// True only when the attribute exists and its lower-cased value equals
	/// StringTable.LookupText63; a missing attribute gives false.
	/// </summary>
	bool GetBoolAttr ( IDictionary<string, string> attrs, string strAttrName ) {
		bool bResult = false;
		string strValue = null;
		if ( attrs.TryGetValue ( strAttrName, out strValue ) && strValue.ToLowerInvariant () == StringTable.LookupText63 ) {
			bResult = true;
		}
		return bResult;
	}

	/// <summary>
	/// Unlike the text getters above, this returns null for a missing attribute, as TryGetValue
	/// overwrites the initial empty string.
	/// </summary>
	string GetTypeAttr ( IDictionary<string, string> attrs ) {
		string strValue = string.Empty;
		attrs.TryGetValue ( StringTable.LookupText39, out strValue );
		return strValue;
	}

	/// <summary>
	/// Called with the from-tag each time a GoTo loop stops at its end tag. Only leaving a nested
	/// namespace clears state, so AddDeclaration stops adding to that namespace.
	/// </summary>
	void GoOutFromChild ( string strTagName ) {
		if ( strTagName == StringTable.LookupText15 ) {
			this.m_CurrentNestedNamespace = null;
		}
	}

	/// <summary>
	/// Callback that GoTo runs for a matching element; handlers take their input from m_XReader and
	/// the m_Current* fields.
	/// </summary>
	delegate void ReadAction ();

	string m_Filename;

	XmlReaderSettings m_Settings;

	/// <summary>
	/// The one reader cursor shared by all handlers; valid only inside LoadModel's using block.
	/// </summary>
	XmlReader m_XReader;

	/// <summary>
	/// The model being built, and the value LoadModel returns.
	/// </summary>
	ModuleModel m_CurrentPool;

	bool m_detailsOnly;

	/// <summary>
	/// Last scope created; pool-level scopes and session scopes both use it for their entries.
	/// </summary>
	ScopeNode m_CurrentScope;

	EnumDefinition m_CurrentEnum;

	/// <summary>
	/// Declaration table of the current type group, filled by AddDeclaration.
	/// </summary>
	IDictionary<string, Declaration> m_CurrentDeclarations;

	IDictionary<string, NamespaceNode> m_CurrentNamespaces;

	NamespaceNode m_CurrentNamespace;

	Declaration m_CurrentDeclaration;

	/// <summary>
	/// Last type definition of a sized declaration, read by ReadTypeMember.
	/// </summary>
	ConMember m_CurrentMember;

	AttributeSource m_CurrentAttributeSource;

	AttributeGroup m_CurrentAttributeGroup;

	SessionRecord m_CurrentSession;

	/// <summary>
	/// Last pattern set created, either an object binding or a pattern expander.
	/// </summary>
	IPatternSet m_CurrentPatternSet;

	/// <summary>
	/// Set only while inside a nested namespace element; reset by GoOutFromChild.
	/// </summary>
	NamespaceNode m_CurrentNestedNamespace;

	/// <summary>
	/// Null unless the three-argument constructor loaded a dictionary.
	/// </summary>
	IDictionary<string, string> m_resourceDict;

	Exception m_Error;
}
