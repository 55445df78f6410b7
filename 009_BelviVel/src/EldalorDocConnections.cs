/*
 * Keeps a document's connections in one of two forms. Schema-named Connection entries get a
 * default schema prefix when their name lacks one. KnxGaConnection entries map a main/middle/sub
 * group triple to an attribute. The list counts as using direct connections when its first child
 * is a KnxGaConnection, and each lookup checks this before casting every child to that type, so
 * the first child decides how the rest are read. When nothing matches, lookups return null, an
 * empty string or an empty set.
 */
using System.Collections.Generic;
using System;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocConnections : EldalorDocContainer
	{
		private static readonly string s_DefaultSchemaPrefixIfNoPrefix = "@default-knx-0";
		private static readonly string s_Timeswitch_Connection_Prefix = "timeswitch";
		private static readonly string s_StoreScene_Connection_Prefix = "store_scene";

		public EldalorDocConnections() : this(null) { }

		public EldalorDocConnections(EldalorDocBase parent) : base(string.Empty, parent) { }

		public override EldalorDocBase CreateChild(string name)
		{
			// this behavior shows the past:
			// all connections were named with an default schema with prefix:
			//    "@default-knx-0 <some text>"
			if (name.StartsWith("@") == false) {
				name = AddDefaultSchemaPrefix(name);
			}
			EldalorDocConnection child = new EldalorDocConnection(name, this);
			Add(child);
			return child;
		}

		public override EldalorDocBase CreateChild(string xmlToken, string name)
		{
			EldalorDocBase child = null;
			
			// Any token other than these two yields null and adds nothing.
			if (xmlToken == "Connection") {
				child = CreateChild(name);
			} else if (xmlToken == "KnxGaConnection") {
				// Group-address connections keep their name exactly as given, with no schema
				// prefix.
				child = new EldalorDocKnxGaConnection(name, this);
				Add(child);
			}

			return child;
		}

		private string AddDefaultSchemaPrefix(string name)
		{
			// in these cases inserting a prefix is not possible,
			// because name has a "special meaning", which has to be the first word like:
			//    "timeswitch N (<some text>)"
			//    "store_scene <some text>"
			if ((name.StartsWith(s_Timeswitch_Connection_Prefix) == false)
				   && (name.StartsWith(s_StoreScene_Connection_Prefix) == false)) {

				name = s_DefaultSchemaPrefixIfNoPrefix + " " + name;
			}

			return name;
		}


		public bool UsesDirectConnections()
		{
			bool result = false;
			
			// Only the first child is inspected, so a mixed list is classified by its first entry.
			if (Children.Count > 0 && Children[0] is EldalorDocKnxGaConnection) {
				result = true;
			}
			
			return result;
		}

		public string UsesGroupAddressDirect(uint mainGroup, uint middleGroup, uint subGroup)
		{
			string result = null;
			
			// If any part equals uint.MaxValue, the method returns null without searching.
			if (UsesDirectConnections() && mainGroup != uint.MaxValue && middleGroup != uint.MaxValue && subGroup != uint.MaxValue) {
				foreach (EldalorDocKnxGaConnection connection in Children) {
					if (connection.MainGroup == mainGroup 
						&& connection.MiddleGroup == middleGroup
						&& connection.SubGroup == subGroup)
					{
						result = connection.ConnectionAttribute;
						break;
					}
				}
			}
			return result;
		}

		public EldalorDocKnxGaConnection GetConnectionByAttribute(string connectionAttribute)
		{
			EldalorDocKnxGaConnection foundConnection = null;

			if (UsesDirectConnections()) {
				foreach (EldalorDocKnxGaConnection connection in Children) {
					if (connection.ConnectionAttribute == connectionAttribute) {
						foundConnection = connection;
						break;
					}
				}
			}

			return foundConnection;
		}

		/// <summary>
		/// Uses the same match as UsesGroupAddressDirect, but returns an empty string rather than
		/// null on no match and does not reject uint.MaxValue parts.
		/// </summary>
		public string GetAttributeForKnxGa(uint mainGroup, uint middleGroup, uint subGroup)
		{
			// This code assumes a direct connection.
			string attribute = string.Empty;
	
			if (UsesDirectConnections()) {
				foreach (EldalorDocKnxGaConnection connection in Children) {
					if (connection.MainGroup == mainGroup 
						&& connection.MiddleGroup == middleGroup
						&& connection.SubGroup == subGroup) {
							attribute = connection.ConnectionAttribute;
							break;
					}
				}
			}
			
			return attribute;
		}
		
		/// <summary>
		/// Only connections whose IsValid returns true contribute, and duplicate attributes
		/// collapse into one set entry.
		/// </summary>
		public HashSet<string> GetConnectedAttrtibutesSet()
		{
			HashSet<string> result = new HashSet<string>();

			if (UsesDirectConnections()) {
				foreach (EldalorDocKnxGaConnection connection in Children) {
					if (connection.IsValid()) {
						result.Add(connection.ConnectionAttribute);
					}
				}
			}

			return result;
		}

		public HashSet<string> GetConnectionNamesSet()
		{
			HashSet<string> result = new HashSet<string>();

			if (UsesDirectConnections()) {
				foreach (EldalorDocKnxGaConnection connection in Children) {
					if (connection.IsValid()) {
						result.Add(connection.Name);
					}
				}
			} else {
				// Without direct connections, only the first child's name is reported.
				if ((Children.Count > 0) && (Children[0] != null)) {
					result.Add(Children[0].Name);
				}
			}
			
			return result;
		}

		#region "Settings Elements Like CsChart"
		public void Clear()
		{
			Children.Clear();
		}

		#endregion
	}
}
