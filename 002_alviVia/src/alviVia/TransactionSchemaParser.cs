/*
 * Builds a TransactionSchema from a JSON schema and its segment dictionary, in a blocking form and
 * an awaitable form that follow the same steps. Parse creates and configures a Ct document,
 * ReadDocument feeds it the schema bytes, and ParseSchema reads Release and DocumentType, picks
 * and loads the dictionary, then turns /json/TransactionSet into a tree of Jtt items. The
 * dictionary loader fills a qualifier table from /json/Qualifiers first and then parses
 * /json/Segments, whose elements may refer to those qualifiers by id and hold nested components.
 * While UseDictionaryCache is set, loaded dictionaries are kept in a static cache keyed by path,
 * and ClearCache empties it.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed class TransactionSchemaParser : Jqr
	{
		/// <summary>
		/// Static and public, so switching it on affects every later parse in the process; when
		/// false, each parse reads its dictionary file again and the cache is neither read nor
		/// filled.
		/// </summary>
		public static bool UseDictionaryCache = false;
		/// <summary>
		/// Maps a dictionary path string, exactly as passed, to its loaded segment table; it is
		/// shared by all callers until ClearCache, so two spellings of one file's path are loaded
		/// and stored separately.
		/// </summary>
		private static Hashtable dictionaryCache = new Hashtable();

		/// <summary>
        /// Parse the given schema.
		/// </summary>
		/// <param name="schemaPath">The schema to parse.</param>
		/// <param name="schemaStream">The schema stream to load (optional)</param>
		/// <param name="dictionaryPath">The dictionary file to load (optional)</param>
		/// <returns>Schema object</returns>
		/// <exception cref="Jqo">if the schema could not be parsed.</exception>
		public static TransactionSchema Parse(string schemaPath, JaJ schemaStream, string dictionaryPath)
		{
			// The same four settings are applied to every Ct created in this class, for schemas
			// and dictionaries alike, so a change here should be matched in ParseAsync and both
			// dictionary loaders.
			Ct document = new Ct(null, new System.Object());
			document.w(true);
			document.UI(true);
			document.L(true);
			document.M(false);
			try
			{
				return ParseSchema(document, schemaPath, schemaStream, dictionaryPath);
			}
			catch (System.IO.IOException ex)
			{
				// Only IOException is wrapped into Jqo here; a Jqo thrown deeper, such as code
				// 1044 for a missing Release, passes through unchanged.
				throw new Jqo(ex);
			}
		}

		/// <summary>
        /// Parse the given schema.
		/// </summary>
		/// <param name="schemaPath">The schema to parse.</param>
		/// <param name="schemaStream">The schema stream to load (optional)</param>
		/// <param name="dictionaryPath">The dictionary file to load (optional)</param>
		/// <returns>Schema object</returns>
		/// <exception cref="Jqo">if the schema could not be parsed.</exception>
		public static async Task<TransactionSchema> ParseAsync(string schemaPath, JaJ schemaStream, string dictionaryPath)
		{
			// create a new Document
			Ct document = new Ct(null, new System.Object());
			document.w(true);
			document.UI(true);
			document.L(true);
			document.M(false);
			try
			{
				// Mirrors Parse step for step; only reading and dictionary loading are awaited,
				// while items, elements and syntax are still parsed synchronously.
				return await ParseSchemaAsync(document, schemaPath, schemaStream, dictionaryPath);
			}
			catch (System.IO.IOException ex)
			{
				throw new Jqo(ex);
			}
		}

		/// <summary>
		/// Affects only later loads; TransactionSchema objects already built keep the Hashtable
		/// they were given.
		/// </summary>
		public static void ClearCache()
		{
			dictionaryCache.Clear();
		}

		/// <summary>
        /// Parse the given schema.
		/// </summary>
		/// <param name="document">The document to use to parse.</param>
		/// <param name="schemaPath">The path to the schema file to load</param>
		/// <param name="schemaStream">The schema stream to load (optional)</param>
		/// <param name="dictionaryPath">The dictionary file to load (optional)</param>
		/// <returns>Schema object</returns>
		/// <exception cref="Jqo">if the schema could not be parsed.</exception>
		private static TransactionSchema ParseSchema(Ct document, string schemaPath, JaJ schemaStream, string dictionaryPath)
		{
			TransactionSchema schema = new TransactionSchema();

			// The whole schema is read before any path is queried, so a read failure surfaces as
			// Jqo 1000 before any schema check.
			ReadDocument(document, schemaPath, schemaStream);

			String release = "";
			// Release is read first because the default dictionary file name is built from it.
			if (document.Ue("/json/Release"))
			{
				release = document.Ur();
				schema.SetRelease(release);
			}
			else
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			if (document.Ue("/json/DocumentType"))
			{
				schema.SetDocumentType(document.Ur());
			}
			else
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			// With no dictionary path, the file is looked up beside the schema: first
			// MelmeTro_<release>.json, then <release>.json. For release 4010 in folder "a/" that is
			// a/MelmeTro_4010.json, then a/4010.json.
			if (dictionaryPath == null || dictionaryPath.Length <= 0)
			{
				String folder = (schemaPath == null ? "./" : new Jox(schemaPath).w() + "/");
				string dictionaryFile = folder + "MelmeTro_" + release + ".json";
				if (!Jwq.dr(dictionaryFile))
				{
					dictionaryFile = folder + release + ".json";
				}
				if (!Jwq.dr(dictionaryFile))
				{
					throw new Jqo(1000, "Could not find dictionary file MelmeTro_" + release + ".json or " + release + ".json.");
				}

				if (UseDictionaryCache)
				{
					Hashtable dictionary = LoadCachedDictionary(dictionaryFile);
					schema.SetDictionary(dictionary);
				}
				else
				{
					schema.SetDictionary(LoadDictionary(dictionaryFile));
				}
			}
			else
			{
				// An explicit dictionary path is used as given, with no Jwq.dr check, so a bad
				// path is only noticed when the dictionary is read.
				if (UseDictionaryCache)
				{
					Hashtable dictionary = LoadCachedDictionary(dictionaryPath);
					schema.SetDictionary(dictionary);
				}
				else
				{
					schema.SetDictionary(LoadDictionary(dictionaryPath));
				}
			}
			// Items are parsed only after the dictionary is set, starting at the first child of
			// TransactionSet and walking its siblings.
			schema.SetItems(ParseItems(document.UK("/json/TransactionSet").t()));
			return schema;
		}

		/// <summary>
        /// Parse the given schema.
		/// </summary>
		/// <param name="document">The document to use to parse.</param>
		/// <param name="schemaPath">The path to the schema file to load</param>
		/// <param name="schemaStream">The schema stream to load (optional)</param>
		/// <param name="dictionaryPath">The dictionary file to load (optional)</param>
		/// <returns>Schema object</returns>
		/// <exception cref="Jqo">if the schema could not be parsed.</exception>
		private static async Task<TransactionSchema> ParseSchemaAsync(Ct document, string schemaPath, JaJ schemaStream, string dictionaryPath)
		{
			TransactionSchema schema = new TransactionSchema();

			await ReadDocumentAsync(document, schemaPath, schemaStream);

			String release = "";
			if (document.Ue("/json/Release"))
			{
				release = document.Ur();
				schema.SetRelease(release);
			}
			else
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			if (document.Ue("/json/DocumentType"))
			{
				schema.SetDocumentType(document.Ur());
			}
			else
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			// Same lookup as in ParseSchema: MelmeTro_<release>.json, then <release>.json, either
			// beside the schema or in ./ when no schema path is given.
			if (dictionaryPath == null || dictionaryPath.Length <= 0)
			{
				String folder = (schemaPath == null ? "./" : new Jox(schemaPath).w() + "/");
				string dictionaryFile = folder + "MelmeTro_" + release + ".json";
				if (!Jwq.dr(dictionaryFile))
				{
					dictionaryFile = folder + release + ".json";
				}
				if (!Jwq.dr(dictionaryFile))
				{
					throw new Jqo(1000, "Could not find dictionary file MelmeTro_" + release + ".json or " + release + ".json.");
				}

				if (UseDictionaryCache)
				{
					Hashtable dictionary = await LoadCachedDictionaryAsync(dictionaryFile);
					schema.SetDictionary(dictionary);
				}
				else
				{
					schema.SetDictionary(await LoadDictionaryAsync(dictionaryFile));
				}
			}
			else
			{
				if (UseDictionaryCache)
				{
					Hashtable dictionary = await LoadCachedDictionaryAsync(dictionaryPath);
					schema.SetDictionary(dictionary);
				}
				else
				{
					schema.SetDictionary(await LoadDictionaryAsync(dictionaryPath));
				}
			}
			schema.SetItems(ParseItems(document.UK("/json/TransactionSet").t()));
			return schema;
		}

		/// <summary>
        /// Recursively parse the schema and all children.
		/// </summary>
		/// <param name="node">The node to parse.</param>
		/// <param name="qualifiers">The qualifier objects parsed from the file.</param>
		/// <param name="segmentId">The segment id.</param>
		/// <param name="position">The element count.</param>
		/// <returns>Element</returns>
		private static SchemaElement ParseElement(Cg node, Hashtable qualifiers, string segmentId, int position)
		{
			// Each child is matched by its key after Jwq.Y; keys are handled in document order, so
			// a later key overwrites an earlier one, and keys not listed here are ignored.
			SchemaElement element = new SchemaElement();

			Cg child = node.t();
			Cg componentsNode = null;
			Cg syntaxNode = null;

			while (child != null)
			{
				String key = Jwq.Y(child.H());
				String value = child.JJ();

				if (key.Equals("id"))
				{
					element.SetId(value);
				}
				else
				{
					if (key.Equals("name"))
					{
						element.SetName(value);
					}
					else
					{
						if (key.Equals("desc"))
						{
							element.SetDescription(value);
						}
						else
						{
							if (key.Equals("required"))
							{
								element.SetRequired(value);
							}
							else
							{
								if (key.Equals("repeat"))
								{
									element.SetRepeat(Jwq.w(child.JJ()));
								}
								else
								{
									if (key.Equals("datatype"))
									{
										element.SetDataType(value);
									}
									else
									{
										if (key.Equals("length"))
										{
											// length fixes both bounds, so length 5 gives min 5
											// and max 5; a minlength or maxlength key appearing
											// afterwards still overrides one bound, so length 5
											// then maxlength 8 yields 5 to 8.
											element.SetMinLength(Jwq.w(value));
											element.SetMaxLength(element.GetMinLength());
										}
										else
										{
											if (key.Equals("minlength"))
											{
												element.SetMinLength(Jwq.w(value));
											}
											else
											{
												if (key.Equals("maxlength"))
												{
													element.SetMaxLength(Jwq.w(value));
												}
												else
												{
													if (key.Equals("qualifiers"))
													{
														// An inline qualifiers node is parsed on the spot
														// with ParseQualifier and added alongside any
														// qualifierref entries, in the order they appear.
														element.AddQualifier(ParseQualifier(child));
													}
													else
													{
														if (key.Equals("count"))
														{
															element.SetCount(Jwq.w(value));
														}
														else
														{
															if (key.Equals("components"))
															{
																// Components and syntax are only remembered here and
																// handled after the loop, once the element's name is
																// final, because that name becomes the prefix for
																// component names and syntax references.
																componentsNode = child;
															}
															else
															{
																if (key.Equals("syntax"))
																{
																	syntaxNode = child;
																}
																else
																{
																	if (key.Equals("qualifierref"))
																	{
																		String qualifierId = value;

																		// The id is trimmed before lookup in the
																		// dictionary-wide qualifier table, which
																		// LoadDictionary fills before any segment is parsed;
																		// an unknown id aborts the whole load with Jqo 1044.
																		qualifierId = qualifierId.Trim();
																		Jtw qualifier = ((Jtw)Jq.O(qualifiers, qualifierId));
																		if (qualifier == null)
																		{
																			throw new Jqo(1044, "Invalid schema: Cannot find Qualifier \"" + qualifierId + "\".");
																		}
																		element.AddQualifier(qualifier);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				child = child.X();
			}

			// An element with no name gets one from its segment id and 1-based position, so
			// position 0 in segment N1 gives Jwq.M("N1", 1).
			element.SetName(GetElementName(element, segmentId, position));
			element.SetId(GetElementId(element));

			if (componentsNode != null)
			{
				// recursively add components
				ParseComponents(element, componentsNode, qualifiers);
				// A syntax node is used only when the element has components; on a plain element
				// it is read but dropped.
				if (syntaxNode != null)
				{
					element.SetSyntax(ParseSyntax(syntaxNode, element.GetName()));
				}
			}
			return element;
		}

		private static void ParseComponents(SchemaElement element, Cg node, Hashtable qualifiers)
		{
			Cg child = node.t();
			while (child != null)
			{
				// Each component's position is the number of components already added, so
				// components are numbered from 1 under the parent's name, and nested components
				// repeat this with their own names as prefix.
				SchemaElement component = ParseElement(child, qualifiers, element.GetName(), element.GetComponentCount());
				if (component == null)
				{
					//we're at the end
					return;
				}
				// add this element as a component
				element.AddComponent(component);
				child = child.X();
			}
		}

		private static void ReadDocument(Ct document, string path, JaJ stream)
		{
			bool ownsStream = false;

			// A caller-supplied stream is used as is and left open; only a stream opened here is
			// closed, which ownsStream records.
			if (stream == null)
			{
				// A path beginning with '*' carries the content itself: the string after the first
				// character goes through JqY.KW and JqY.Up into an in-memory JaB stream, and no
				// file is opened.
				if (path.StartsWith("*", StringComparison.Ordinal))
				{
					String encoded = JqY.KW(path, 1);
					stream = new JaB(JqY.Up(encoded));
				}
				else
				{
					try
					{
						// Jox(path).fX() replaces the path before opening; an IOException while
						// opening becomes Jqo 1000.
						path = new Jox(path).fX();
						stream = new Jaw(path);
					}
					catch (System.IO.IOException ex)
					{
						throw new Jqo(1000, "Could not parse file: " + Jqo.B(ex));
					}
				}
				ownsStream = true;
			}

			try
			{

				byte[] buffer = new byte[10000];
				int read;
				// Reads in chunks of up to 10000 bytes, handing each chunk to the document through
				// JqY.US until Wd returns zero or less.
				while ((read = stream.Wd(buffer)) > 0)
				{
					document.Ud(JqY.US(buffer, 0, read));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new Jqo(1000, "Could not parse file: " + Jqo.B(ex));
			}
			finally
			{
				if (ownsStream && stream != null)
				{
					try
					{
						// An IOException while closing is swallowed so it cannot replace the
						// result or the exception already leaving the try block.
						stream.QN();
					}
					catch (System.IO.IOException) { }
				}
			}
		}

		private static async Task ReadDocumentAsync(Ct document, string path, JaJ stream)
		{
			bool ownsStream = false;

			if (stream == null)
			{
				if (path.StartsWith("*", StringComparison.Ordinal))
				{
					String encoded = JqY.KW(path, 1);
					stream = new JaB(JqY.Up(encoded));
				}
				else
				{
					try
					{
						path = new Jox(path).fX();
						stream = new Jaw(path);
					}
					catch (System.IO.IOException ex)
					{
						throw new Jqo(1000, "Could not parse file: " + Jqo.B(ex));
					}
				}
				ownsStream = true;
			}

			try
			{

				byte[] buffer = new byte[10000];
				int read;
				// Same chunk loop as ReadDocument, with WG and the document's Ur overload awaited
				// for each chunk.
				while ((read = await stream.WG(buffer)) > 0)
				{
					await document.Ur(JqY.US(buffer, 0, read));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new Jqo(1000, "Could not parse file: " + Jqo.B(ex));
			}
			finally
			{
				if (ownsStream && stream != null)
				{
					try
					{
						// Closing stays synchronous even in the async path.
						stream.QN();
					}
					catch (System.IO.IOException) { }
				}
			}
		}

		/// <summary>
        /// Load the dictionary into memory.
		/// </summary>
		/// <param name="path">Path to the dictionary file to load.</param>
		/// <returns>Hashtable of dictionary objects.</returns>
		/// <exception cref="Jqo">if the dictionary could not be loaded.</exception>
		private static Hashtable LoadDictionary(string path)
		{
			Hashtable segments = new Hashtable();
			Ct document = new Ct(null,new System.Object());
			document.w(true);
			document.UI(true);
			document.L(true);
			document.M(false);


			// The dictionary is opened by path with no stream, so a '*'-prefixed dictionary path
			// is also read as inline content.
			ReadDocument(document, path, null);


			// store qualifiers in memory
			Hashtable qualifiers = new Hashtable();
			// Qualifiers are optional and loaded first, since qualifierref entries in segment
			// elements are looked up in this table.
			Cg node = document.UK("/json/Qualifiers");
			Cg child = null;
			if (node != null)
			{
				child = node.t();
				while (child != null)
				{
					Jtw qualifier = ParseQualifier(child);
					// Each qualifier is keyed by qualifier.eh(), which is what a trimmed
					// qualifierref value is looked up against.
					Jq.l(qualifiers, qualifier.eh(), qualifier);
					child = child.X();
				}
			}
			// recurse through syntax and create dom in memory
			node = document.UK("/json/Segments");
			// Unlike Qualifiers, a missing Segments node makes the dictionary invalid.
			if (node == null)
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			child = node.t();
			while (child != null)
			{
				// ParseSegment returns null only for a node without a key; the loop stops there,
				// so segments after it are not loaded.
				Jtg segment = ParseSegment(child, qualifiers);
				// no more segments
				if (segment == null)
				{
					break;
				}
				// store segment
				Jq.l(segments, segment.S(), segment);

				child = child.X();
			}
			return segments;
		}

		/// <summary>
        /// Load the dictionary into memory.
		/// </summary>
		/// <param name="path">Path to the dictionary file to load.</param>
		/// <returns>Hashtable of dictionary objects.</returns>
		/// <exception cref="Jqo">if the dictionary could not be loaded.</exception>
		private static async Task<Hashtable> LoadDictionaryAsync(string path)
		{
			Hashtable segments = new Hashtable();
			Ct document = new Ct(null, new System.Object());
			document.w(true);
			document.UI(true);
			document.L(true);
			document.M(false);


			// Only the file read is awaited; qualifiers and segments are parsed synchronously,
			// exactly as in LoadDictionary.
			await ReadDocumentAsync(document, path, null);


			// store qualifiers in memory
			Hashtable qualifiers = new Hashtable();
			Cg node = document.UK("/json/Qualifiers");
			Cg child = null;
			if (node != null)
			{
				child = node.t();
				while (child != null)
				{
					Jtw qualifier = ParseQualifier(child);
					Jq.l(qualifiers, qualifier.eh(), qualifier);
					child = child.X();
				}
			}
			// recurse through syntax and create dom in memory
			node = document.UK("/json/Segments");
			if (node == null)
			{
				throw new Jqo(1044, "Invalid schema.");
			}
			child = node.t();
			while (child != null)
			{
				Jtg segment = ParseSegment(child, qualifiers);
				// no more segments
				if (segment == null)
				{
					break;
				}
				// store segment
				Jq.l(segments, segment.S(), segment);

				child = child.X();
			}
			return segments;
		}

		private static Jtw ParseQualifier(Cg node)
		{
			Jtw qualifier = new Jtw();
			Cg child = node;
			// The node's own key goes to Y, then each child's key and value are passed to X and R
			// in turn, so a qualifier with three children produces three X and R pairs.
			qualifier.Y(child.H());
			child = child.t();
			while (child != null)
			{
				qualifier.X(child.H());
				qualifier.R(child.JJ());
				child = child.X();
			}
			return qualifier;
		}

		private static Jtg ParseSegment(Cg node, Hashtable qualifiers)
		{
			// The segment id is the node's own key; a null key yields no segment and null is
			// returned for the caller to stop on.
			String segmentId = node.H();
			if (segmentId == null)
			{
				return null;
			}

			Jtg segment = new Jtg(segmentId);
			Cg child = node.t();
			while (child != null)
			{
				String key = Jwq.Y(child.H());

				if (key.Equals("desc"))
				{
					segment.g(child.JJ());
				}
				else
				{
					if (key.Equals("elements"))
					{
						Cg elementNode = child.t();
						while (elementNode != null)
						{
							// Each element's position comes from segment.Y(), read before the
							// element is added, and is used by GetElementName for elements without
							// a name.
							SchemaElement element = ParseElement(elementNode, qualifiers, segmentId, segment.Y());
							if (element == null)
							{
								// no more elements
								break;
							}
							segment.H(element);
							elementNode = elementNode.X();
						}
					}
					else
					{
						if (key.Equals("syntax"))
						{
							// Segment-level syntax rules use the raw segment id as prefix, whereas
							// named elements are sanitized.
							segment.M(ParseSyntax(child, segmentId));
						}
					}
				}
				child = child.X();
			}
			return segment;
		}

		private static Joi ParseItems(Cg node)
		{
			Joi items = new Joi();
			Cg current = node;
			// Walks siblings starting at the given node itself, not its children, so the caller
			// passes the first item node.
			while (current != null)
			{
				Jtt item = ParseItem(current);
				items.Add(item);
				current = current.X();
			}
			return items;
		}

		private static Jtt ParseItem(Cg node)
		{
			Jtt item = new Jtt();
			Cg child = node.t();
			Cg syntaxNode = null;
			while (child != null)
			{
				String key = Jwq.Y(child.H());
				String value = child.JJ();
				if (key.Equals("id"))
				{
					item.k(value);
				}
				else
				{
					if (key.Equals("min"))
					{
						int min = Jwq.w(value);
						item.g(min);
					}
					else
					{
						if (key.Equals("max"))
						{
							// Quote characters are stripped before the check, so a max written as
							// a quoted string still parses.
							String max = value.Replace("\"", "");
							if (JqY.KQ(max, "unbounded"))
							{
								item.R(999999); // unbounded should be interpreted same as 999999
							}
							else
							{
								int maxValue = Jwq.w(max);
								// A max of zero or below becomes 1: 0 gives 1, -3 gives 1, 25
								// stays 25.
								item.R((maxValue <= 0 ? 1 : maxValue));
							}
						}
						else
						{
							if (key.Equals("syntax"))
							{
								syntaxNode = child;
							}
							else
							{
								// loop and choice nodes both hold child items, which
								// ParseChildItems parses recursively through ParseItem and adds to
								// this item with C; choice calls q(true) first.
								if (key.Equals("loop"))
								{
									ParseChildItems(child, item);
								}
								else
								{
									if (key.Equals("choice"))
									{
										item.q(true);
										ParseChildItems(child, item);
									}
								}
							}
						}
					}
				}
				child = child.X();
			}
			if (syntaxNode != null)
			{
				// Syntax is applied after the loop so that the prefix item.S() is read after all
				// of this item's keys have been handled, whatever their order.
				item.o(ParseSyntax(syntaxNode, item.S()));
			}
			return item;
		}

		private static void ParseChildItems(Cg node, Jtt parent)
		{
			Cg child = node.t();
			while (child != null)
			{
				Jtt item = ParseItem(child);
				if (item == null)
				{
					//we're at the end
					return;
				}
				parent.C(item);
				child = child.X();
			}
		}


		private static Hashtable LoadCachedDictionary(String path)
		{
			// A cache hit returns the same Hashtable instance to every schema that asks for that
			// path.
			if (dictionaryCache.ContainsKey(path))
			{
				return (Hashtable)Jq.O(dictionaryCache, path);
			}

			// A failed load throws before Jq.l, so nothing is cached and the next call tries
			// again.
			Hashtable dictionary = LoadDictionary(path);

			Jq.l(dictionaryCache, path, dictionary);
			return dictionary;
		}

		/// <summary>
        /// Load the dictionary into memory.
		/// </summary>
		/// <param name="path">Path to the dictionary file to load.</param>
		/// <returns>Hashtable of dictionary objects.</returns>
		/// <exception cref="Jqo">if the dictionary could not be loaded.</exception>
		private static async Task<Hashtable> LoadCachedDictionaryAsync(string path)
		{
			if (dictionaryCache.ContainsKey(path))
			{
				return (Hashtable)Jq.O(dictionaryCache, path);
			}
			else
			{
				Hashtable dictionary = await LoadDictionaryAsync(path);
				Jq.l(dictionaryCache, path, dictionary);
				return dictionary;
			}
			
		}

		/// <summary>
		/// Each child of the syntax node becomes one rule; rules that fail ParseSyntaxRule's shape
		/// check or have D() of zero are dropped, so the result can be empty.
		/// </summary>
		private static Joi ParseSyntax(Cg node, string prefix)
		{
			Joi rules = new Joi();
			node = node.t();
			while (node != null)
			{
				JtN rule = ParseSyntaxRule(node, prefix);
				if (rule != null && rule.D() > 0)
				{
					rules.Add(rule);
				}
				node = node.X();
			}
			return rules;
		}

		private static JtN ParseSyntaxRule(Cg node, string prefix)
		{
			String value = node.JJ();
			// A rule needs an odd length of at least 3, one type letter followed by pairs of
			// characters: "P0102" and "P01" are accepted, while "P012" and "P0" return null.
			if (value == null || value.Length < 3 || (value.Length % 2) == 0)
			{
				return null;
			}
			JtN rule = new JtN();
			rule.n(GetSyntaxType(value[0]));
			// For "P0102" with prefix N1 the loop runs with i = 1 and 3, passing JqY.UO(value, 1,
			// 3) and JqY.UO(value, 3, 5), each appended to N1, to rule.j.
			for (int i = 1; i < value.Length; i += 2)
			{
				rule.j(prefix + JqY.UO(value, i, i + 2));
			}
			return rule;
		}

		/// <summary>
		/// Maps the leading letter to a rule type: E 1, P 2, R 3, O 4, C 5, L 6, F 7; D, M, N, Q
		/// and any other letter give 0, and rules with that type are still built.
		/// </summary>
		private static int GetSyntaxType(char code)
		{
			switch (code)
			{
				case 'E':
				{
						return 1;
				}

				case 'P':
				{
						return 2;
				}

				case 'R':
				{
						return 3;
				}

				case 'O':
				{
						return 4;
				}

				case 'C':
				{
						return 5;
				}

				case 'L':
				{
						return 6;
				}

				case 'F':
				{
						return 7;
				}

				case 'D':
				case 'M':
				case 'N':
				case 'Q':
				default:
				{
						break;
					}
			}
			return 0;
		}

		private static string GetElementName(SchemaElement element, string segmentId, int position)
		{
			// A named element keeps its name with every '#' replaced by '_'; otherwise the name is
			// built from the segment id and the 1-based position.
			if (!Jwq.j(element.GetName()))
			{
				return Sanitize(element.GetName());
			}
			else
			{
				return Jwq.M(segmentId, (position + 1));
			}
		}

		private static string GetElementId(SchemaElement element)
		{
			// An id that Jwq.j flags comes back as the empty string; any other id is sanitized the
			// same way as names.
			if (!Jwq.j(element.GetId()))
			{
				return Sanitize(element.GetId());
			}
			return "";
		}

		private static string Sanitize(string value)
		{
			return value.Replace('#', '_');
		}
	}
}
