/*
 * Holds one object that an add-in declares, read from the attributes of an XML element. A list
 * type ties each added object back to the plugin that owns it. CreateObject later follows that
 * PluginData link to reach the loaded assembly, so objects must enter a plugin through this
 * collection.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Velrazo.Plugins
{
	public class PxPluginObjectData
	{
		private PxPluginData _pluginData = null;

		private string _id = String.Empty;
		private string _description = String.Empty;
		private string _menuItem = String.Empty;
		private string _class = String.Empty;
		private string _fileExtension = String.Empty;

		public PxPluginObjectData() { }

		public PxPluginData PluginData { get { return _pluginData; } set { _pluginData = value; } }

		public string Id { get { return _id; } set { _id = value; } }
		public string Description { get { return _description; } set { _description = value; } }
		public string MenuItem { get { return _menuItem; } set { _menuItem = value; } }
		public string Class { get { return _class; } set { _class = value; } }
		public string FileExtension { get { return _fileExtension; } set { _fileExtension = value; } }

		/// <summary>
		/// Returns null for a null node, or when Id or Class is missing or empty. MenuItem,
		/// Description and FileExtension are optional and keep their empty default when absent.
		/// </summary>
		public static PxPluginObjectData ParseXmlNode(XmlNode node)
		{
			if (node == null)
				return null;

			PxPluginObjectData result = new PxPluginObjectData();

			XmlAttribute attr = node.Attributes["Id"];
			if (attr == null)
				return null;
			if (String.IsNullOrEmpty(attr.Value))
				return null;
			result.Id = attr.Value;

			attr = node.Attributes["Class"];
			if (attr == null)
				return null;
			if (String.IsNullOrEmpty(attr.Value))
				return null;
			result.Class = attr.Value;

			attr = node.Attributes["MenuItem"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.MenuItem = attr.Value;

			attr = node.Attributes["Description"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.Description = attr.Value;

			attr = node.Attributes["FileExtension"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.FileExtension = attr.Value;

			return result;
		}
	}

	public class PxPluginObjectDataCollection : List<PxPluginObjectData>
	{
		private PxPluginData _pluginData;

		public PxPluginData PluginData { get { return _pluginData; } set { _pluginData = value; } }

		/// <summary>
		/// This hides List.Add instead of overriding it, so the owner stamp and the null skip apply
		/// only when called through this type. PluginData must be set first, or added objects keep
		/// a null owner.
		/// </summary>
		public void Add(PxPluginObjectData pod)
		{
			if (pod == null)
				return;

			pod.PluginData = PluginData;

			base.Add(pod);
		}
	}
}
