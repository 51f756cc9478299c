/*
 * Reads .addin XML files from a folder into plugin descriptions, loads each plugin's assembly, and
 * creates the declared objects by class name through reflection.
 * PxPluginDataCollection.LoadPlugins parses each file with PxPluginData.ParseXml, which uses
 * PxPluginObjectData.ParseXmlNode for the Object elements. PxPluginsManager.Load then resolves
 * each assembly, reusing MainAssembly when the file names match. After Load, CreateObject and the
 * Find methods look up object definitions, GeneratePluginsMenus adds menu entries whose Tag holds
 * the plugin or object definition, and MenagePlugins shows the list in a dialog. Assembly stays
 * null for a plugin whose load failed, and CreateObject reports that.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

using System.Windows.Forms;

using Velrazo.Core.Services.Log;

namespace Velrazo.Plugins
{
	/// <summary>
	/// Describes one add-in: identity fields from the AddIn element, the assembly file name from
	/// Runtime, optional menu placement from Menu, and its object definitions.
	/// </summary>
	public class PxPluginData
	{
		private Assembly _assembly = null;

		private string _name = String.Empty;
		private string _assemblyFolder = String.Empty;
		private string _assemblyName = String.Empty;
		private string _author = String.Empty;
		private string _url = String.Empty;
		private string _description = String.Empty;
		private string _copyright = String.Empty;

		// If specified, the .addin file will create its own main menu entry.
		private string _menuId = String.Empty;
		// ParentMenuItem and MenuItem are both required if this addin defines a main
		// menu entry. ParentMenuItem is used to specify the main menu entry the addin
		// should be inserted into and 'Name' is the name of the menu entry.
		// If we want a main menu entry named 'Custom', then you would write:
		// ParentMenuItem="_Tools", MenuItem="_Custom"
		private string _parentMenuItem = String.Empty;
		private string _menuItem = String.Empty;
		private string _insertBefore = String.Empty;
		private string _insertAfter = String.Empty;


		private PxPluginObjectDataCollection _objects = new PxPluginObjectDataCollection();

		/// <summary>
		/// Objects.PluginData is set to this before any object is added, so every object added
		/// through the collection points back to this plugin.
		/// </summary>
		public PxPluginData() { Objects.PluginData = this; }

		#region properties
		public string Name { get { return _name; } set { _name = value; } }
		public string AssemblyFolder { get { return _assemblyFolder; } set { _assemblyFolder = value; } }
		public string AssemblyName { get { return _assemblyName; } set { _assemblyName = value; } }
		public string Author { get { return _author; } set { _author = value; } }
		public string Url { get { return _url; } set { _url = value; } }
		public string Description { get { return _description; } set { _description = value; } }
		public string Copyright { get { return _copyright; } set { _copyright = value; } }
		public string MenuId { get { return _menuId; } set { _menuId = value; } }
		public string ParentMenuItem { get { return _parentMenuItem; } set { _parentMenuItem = value; } }
		public string MenuItem { get { return _menuItem; } set { _menuItem = value; } }
		public string InsertBefore { get { return _insertBefore; } set { _insertBefore = value; } }
		public string InsertAfter { get { return _insertAfter; } set { _insertAfter = value; } }

		public Assembly Assembly { get { return _assembly; } set { _assembly = value; } }
		public PxPluginObjectDataCollection Objects { get { return _objects; } }
		#endregion

		/// <summary>
		/// Returns null unless the document has exactly one AddIn element with a non-empty Name,
		/// and exactly one Runtime element whose first child carries a non-empty Assembly
		/// attribute. GetElementsByTagName searches the whole document, so these elements may sit
		/// at any depth.
		/// </summary>
		public static PxPluginData ParseXml(XmlDocument doc)
		{
			if (doc == null)
				return null;

			XmlNodeList nodes = doc.GetElementsByTagName("AddIn");
			if (nodes.Count != 1)
				return null;

			PxPluginData result = new PxPluginData();

			XmlAttribute attr = nodes[0].Attributes["Name"];
			if (attr == null)
				return null;
			if (String.IsNullOrEmpty(attr.Value))
				return null;
			result.Name = attr.Value;

			attr = nodes[0].Attributes["Author"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.Author = attr.Value;

			attr = nodes[0].Attributes["Copyright"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.Copyright = attr.Value;

			attr = nodes[0].Attributes["Url"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.Url = attr.Value;

			attr = nodes[0].Attributes["Description"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value))
				result.Description = attr.Value;

			nodes = doc.GetElementsByTagName("Runtime");
			if (nodes.Count != 1)
				return null;
			if (nodes[0].ChildNodes.Count == 0)
				return null;
			attr = nodes[0].ChildNodes[0].Attributes["Assembly"];
			if (attr == null)
				return null;
			if (String.IsNullOrEmpty(attr.Value))
				return null;
			result.AssemblyName = attr.Value;

			// The Menu section is optional and is read only when exactly one Menu element exists.
			// Once it is present, Id, ParentMenuItem and MenuItem must all be non-empty, or the
			// whole plugin is rejected.
			nodes = doc.GetElementsByTagName("Menu");
			if (nodes.Count == 1)
			{
				attr = nodes[0].Attributes["Id"];
				if (attr == null)
					return null;
				if (String.IsNullOrEmpty(attr.Value))
					return null;
				result.MenuId = attr.Value;

				attr = nodes[0].Attributes["ParentMenuItem"];
				if (attr == null)
					return null;
				if (String.IsNullOrEmpty(attr.Value))
					return null;
				result.ParentMenuItem = attr.Value;

				attr = nodes[0].Attributes["MenuItem"];
				if (attr == null)
					return null;
				if (String.IsNullOrEmpty(attr.Value))
					return null;
				result.MenuItem = attr.Value;

				attr = nodes[0].Attributes["InsertBefore"];
				if (attr != null && !String.IsNullOrEmpty(attr.Value))
					result.InsertBefore = attr.Value;

				attr = nodes[0].Attributes["InsertAfter"];
				if (attr != null && !String.IsNullOrEmpty(attr.Value))
					result.InsertAfter = attr.Value;
			}

			// Each Object element anywhere in the document is parsed. An invalid one is skipped
			// rather than causing the plugin to be rejected.
			nodes = doc.GetElementsByTagName("Object");
			foreach (XmlNode node in nodes)
			{
				PxPluginObjectData obj = PxPluginObjectData.ParseXmlNode(node);
				if (obj != null)
					result.Objects.Add(obj);
			}

			return result;
		}
	}

	public class PxPluginDataCollection : List<PxPluginData>
	{
		/// <summary>
		/// Appends a plugin for each .addin file in the folder that parses. Directory.GetFiles sits
		/// outside the try, so a missing folder throws to the caller. XML errors in a single file
		/// are logged, and the loop moves on to the next file.
		/// </summary>
		public void LoadPlugins(string folder)
		{
			foreach (string file in Directory.GetFiles(folder,
				String.Format("*.addin")))
			{
				PxLogService.Info("Caricamento plugin da : " + file);

				if (!File.Exists(file))
				{
					PxLogService.Warn("File '" + file + "' inesistente");
					return;
				}

				try
				{
					XmlDocument doc = new XmlDocument();
					// A null XmlResolver stops Load from fetching external DTDs or entities that
					// the file references.
					doc.XmlResolver = null;
					doc.Load(file);

					XmlNodeList nodes;

					// Carico la definizione del componente
					nodes = doc.GetElementsByTagName("AddIn");
					// Repeats the single-AddIn check that ParseXml makes, so that this specific
					// case gets its own warning.
					if (nodes.Count != 1)
					{
						PxLogService.Warn("Nel file '" + file + "' non ci sono definizioni per il plugin oppure sono piu' di uno");
						continue;
					}
					XmlNode node = nodes[0];

					PxPluginData plugin = PxPluginData.ParseXml(doc);
					if (plugin == null)
					{
						PxLogService.Warn("Impossibile creare l'oggetto plugin");
						continue;
					}
					// Load resolves AssemblyName relative to this folder.
					plugin.AssemblyFolder = folder;

					// Duplicate names are not rejected: both plugins are kept, and lookups by name
					// visit them in load order.
					this.Add(plugin);

					PxLogService.Info("Caricamento plugin '" + plugin.Name + "' effettuato");
				}
				catch (Exception e) { PxLogService.Error(e.Message, e); }
			}
		}
	}

	public class PxPluginsManager
	{
		#region generals
		/// <summary>
		/// Optional target for the LogWarn and similar helpers; when it is null, those messages are
		/// dropped, while PxLogService calls still run.
		/// </summary>
		private IPxPluginsManagerProvider _provider = null;
		public IPxPluginsManagerProvider Provider { get { return _provider; } set { _provider = value; } }

		/// <summary>
		/// When this is set, a plugin whose AssemblyName matches this assembly's file name reuses
		/// it instead of loading a second copy.
		/// </summary>
		private Assembly _mainAssembly = null;
		public Assembly MainAssembly { get { return _mainAssembly; } set { _mainAssembly = value; } }

		private PxPluginDataCollection _plugins = new PxPluginDataCollection();
		public PxPluginDataCollection Plugins { get { return _plugins; } }

		public PxPluginsManager() { }
		#endregion

		/// <summary>
		/// A second call appends the folder's plugins again and re-resolves the assembly of every
		/// plugin already in the list.
		/// </summary>
		public void Load(string folder)
		{
			try
			{
				_plugins.LoadPlugins(folder);

				foreach (PxPluginData item in Plugins)
				{
					// With AssemblyFolder "plugins", AssemblyName "Foo.dll" and a working
					// directory of C:\app, file becomes C:\app\plugins\Foo.dll. Assembly.LoadFile
					// requires an absolute path like this one.
					string path = new DirectoryInfo(item.AssemblyFolder).FullName;
					string file = path + Path.DirectorySeparatorChar + item.AssemblyName;

					// Each load is caught separately, so one failing file leaves only that
					// plugin's Assembly null and the loop continues with the others.
					try
					{
						Assembly asmb = MainAssembly;

						if (asmb != null)
						{
							string mainAssemblyName = Path.GetFileName(asmb.CodeBase);

							if (String.Compare(item.AssemblyName, mainAssemblyName, true) == 0)
							{
								item.Assembly = asmb;
							}
							else
							{
								asmb = Assembly.LoadFile(file);
								if (asmb != null)
									item.Assembly = asmb;
							}
						}
						else
						{
							asmb = Assembly.LoadFile(file);

							if (asmb != null)
								item.Assembly = asmb;
						}
					}
					catch (Exception e) { PxLogService.Error(e.Message, e); }
				}
			}
			catch (Exception e) { PxLogService.Error(e.Message, e); }
		}

		/// <summary>
		/// Searches every plugin whose Name matches for an object whose Id matches. Both
		/// comparisons are case-sensitive, unlike FindObjectFromId, which ignores case.
		/// </summary>
		public object CreateObject(string pluginName, string objectId)
		{
			foreach (PxPluginData pd in Plugins)
			{
				if (pd.Name == pluginName)
				{
					foreach (PxPluginObjectData pod in pd.Objects)
					{
						if (pod.Id == objectId)
							return CreateObject(pod);
					}
				}
			}

			LogWarn("Plugin '" + pluginName + "' non trovato", null);
			return null;
		}
		/// <summary>
		/// Looks only in the given plugin's objects. A null plugin is reported through Provider and
		/// yields null.
		/// </summary>
		public object CreateObject(PxPluginData plugin, string objectId)
		{
			if (plugin == null)
			{
				LogWarn("Definizioni del plugin non valide", null);
				return null;
			}

			foreach (PxPluginObjectData pod in plugin.Objects)
			{
				if (pod.Id == objectId)
					return CreateObject(pod);
			}

			LogWarn("Plugin '" + plugin.Name + "' non trovato", null);
			return null;
		}
		/// <summary>
		/// Needs the object's PluginData and the Assembly loaded for it; each missing link is
		/// logged as a warning and returns null. Assembly.CreateInstance uses the public
		/// parameterless constructor and returns null when the class is not found in that assembly.
		/// Exceptions thrown by the constructor are caught here and also give null.
		/// </summary>
		public object CreateObject(PxPluginObjectData obj)
		{
			if (obj == null)
			{
				LogWarn("Definizioni dell'oggetto plugin non valide", null);
				return null;
			}

			if (obj.PluginData == null)
			{
				LogWarn("Definizioni del plugin non valide", null);
				return null;
			}

			if (obj.PluginData.Assembly == null)
			{
				LogWarn("Assembly '" + obj.PluginData.AssemblyName + "' del plugin '" +
					obj.PluginData.Name + "' non caricato", null);
				return null;
			}

			object result = null;
			try
			{
				PxLogService.Info("Creazione istanza oggetto '" + obj.Class + "' dalla libreria '" + obj.PluginData.AssemblyName + "'");

				result = obj.PluginData.Assembly.CreateInstance(obj.Class);
				if (result != null)
				{
					PxLogService.Info("Creazione istanza oggetto '" + obj.Class + "' effettuata");
				}
				else
				{
					PxLogService.Error("Creazione istanza oggetto '" + obj.Class + "' fallita");
				}
			}
			catch (Exception e)
			{
				result = null;
				PxLogService.Error(e.Message, e);
			}

			return result;
		}

		/// <summary>
		/// Returns the first object, in load order, whose FileExtension equals ext ignoring case,
		/// or null if there is none. Objects without an extension hold an empty string, so an empty
		/// ext matches the first of them.
		/// </summary>
		public PxPluginObjectData FindObjectFromExtension(string ext)
		{
			foreach (PxPluginData pd in _plugins)
			{
				foreach (PxPluginObjectData pod in pd.Objects)
				{
					if (String.Compare(pod.FileExtension, ext, true) == 0)
						return pod;
				}
			}

			return null;
		}
		/// <summary>
		/// Same search as by extension, but on Id, ignoring case.
		/// </summary>
		public PxPluginObjectData FindObjectFromId(string id)
		{
			foreach (PxPluginData pd in _plugins)
			{
				foreach (PxPluginObjectData pod in pd.Objects)
				{
					if (String.Compare(pod.Id, id, true) == 0)
						return pod;
				}
			}

			return null;
		}

		public void MenagePlugins()
		{
			PxPluginsManagerForm frm = new PxPluginsManagerForm();
			frm.PluginsData = this.Plugins;

			frm.ShowDialog();
		}

		/// <summary>
		/// Places each plugin's own entry by ParentMenuItem, else InsertBefore, else InsertAfter,
		/// else as a child of item; only the first non-empty rule is used. Each object with both an
		/// Id and a MenuItem then becomes a child of that entry that calls onClick and holds the
		/// object definition in Tag. If the placement finds no matching top-level item, the objects
		/// fall back under item.
		/// </summary>
		public void GeneratePluginsMenus(MenuStrip menu, ToolStripMenuItem item, EventHandler onClick)
		{
			foreach (PxPluginData pd in Plugins)
			{
				ToolStripMenuItem tsmi = item;

				if (!String.IsNullOrEmpty(pd.ParentMenuItem))
				{
					// MenuId
					// ParentMenuItem
					// MenuItem
					// InsertBefore
					// InsertAfter

					foreach (ToolStripMenuItem mi in menu.Items)
					{
						// Only top-level menu items are searched, and their Name is compared
						// case-sensitively; nested items are not searched.
						if (String.Compare(mi.Name, pd.ParentMenuItem) == 0)
						{
							ToolStripMenuItem newItem =
								new ToolStripMenuItem(pd.MenuItem);
							newItem.Name = pd.MenuId;
							newItem.Tag = pd;
							mi.DropDownItems.Add(newItem);

							tsmi = newItem;
							break;
						}
					}
				}
				else if (!String.IsNullOrEmpty(pd.InsertBefore))
				{
					// MenuId
					// ParentMenuItem=Xy
					// MenuItem
					// InsertBefore=Xy

					foreach (ToolStripMenuItem mi in menu.Items)
					{
						if (mi.Name == pd.InsertBefore)
						{
							int index = menu.Items.IndexOf(mi);
							if (!String.IsNullOrEmpty(pd.MenuId))
							{
								ToolStripMenuItem newItem =
									new ToolStripMenuItem(pd.MenuItem);
								newItem.Name = pd.MenuId;
								newItem.Tag = pd;

								if (index >= menu.Items.Count)
									menu.Items.Add(newItem);
								else
									menu.Items.Insert(index, newItem);

								tsmi = newItem;
								// The loop is enumerating menu.Items, which the insert has just
								// changed, so it must stop here.
								break;
							}
						}
					}
				}
				else if (!String.IsNullOrEmpty(pd.InsertAfter))
				{
					// MenuId
					// ParentMenuItem=Xy
					// MenuItem
					// InsertAfter=Xy

					foreach (ToolStripMenuItem mi in menu.Items)
					{
						if (mi.Name == pd.InsertAfter)
						{
							// The index is one past the anchor. With three items and the anchor at
							// index 2, index becomes 3, which equals Count, so the entry is
							// appended instead of inserted.
							int index = menu.Items.IndexOf(mi) + 1;
							if (!String.IsNullOrEmpty(pd.MenuId))
							{
								ToolStripMenuItem newItem =
									new ToolStripMenuItem(pd.MenuItem);
								newItem.Name = pd.MenuId;
								newItem.Tag = pd;

								if (index >= menu.Items.Count)
									menu.Items.Add(newItem);
								else
									menu.Items.Insert(index, newItem);

								tsmi = newItem;
								break;
							}
						}
					}
				}
				else
				{
					// Without a MenuId, no submenu is created, and the plugin's objects go
					// straight under item.
					if (!String.IsNullOrEmpty(pd.MenuId))
					{
						// MenuId
						// ParentMenuItem=Xy
						// MenuItem
						ToolStripMenuItem newItem =
							new ToolStripMenuItem(pd.MenuItem);
						newItem.Tag = pd;
						tsmi.DropDownItems.Add(newItem);

						tsmi = newItem;
					}
				}

				foreach (PxPluginObjectData obj in pd.Objects)
				{
					if (!String.IsNullOrEmpty(obj.Id) && !String.IsNullOrEmpty(obj.MenuItem))
					{
						ToolStripMenuItem newItem =
							new ToolStripMenuItem(obj.MenuItem, null, onClick);
						newItem.Tag = obj;
						tsmi.DropDownItems.Add(newItem);
					}
				}
			}
		}


		#region progress
		/// <summary>
		/// These helpers forward to Provider and do nothing when none is set. Only LogWarn is
		/// called within this class.
		/// </summary>
		protected void LogFatal(string message, Exception e)
		{
			if (Provider == null)
			{
				return;
			}
			Provider.LogFatal(message, e);
		}
		protected void LogError(string message, Exception e)
		{
			if (Provider == null)
			{
				return;
			}
			Provider.LogError(message, e);
		}
		protected void LogWarn(string message, Exception e)
		{
			if (Provider == null)
			{
				return;
			}
			Provider.LogWarn(message, e);
		}
		protected void LogInfo(string message, Exception e)
		{
			if (Provider == null)
			{
				return;
			}
			Provider.LogInfo(message, e);
		}
		#endregion
	}
}
