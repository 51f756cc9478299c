/*
 * Describes machine parameters, loads their definitions and values from XML and moves values to
 * and from a device through IPxParProvider. Definitions come from LoadDefinitions and go back
 * through SaveDefinitions; Load and Save handle only each parameter's Id and Value, so definitions
 * must be loaded first. Reading divides the provider's raw number by Resolution and rounds to
 * DecimalDigits, while writing clamps to MinValue and MaxValue and multiplies by Resolution.
 * LoadDefinitionsNode also serves the alarm and IO managers, which save through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Velrazo.Core.Services.Log;
using Velrazo.Core.Xml;

namespace Velrazo.Core.NGManagers
{
    #region PxParameterData
    /// <summary>
    /// Definition and current value of one parameter. Value is in display units; the provider holds
    /// Value times Resolution. When MinValue equals MaxValue, as with the defaults of 0 and 0,
    /// WriteParValue does not clamp.
    /// </summary>
    public class PxParameterData
	{
		#region Variabili
		protected int _decimaldigits = 0;
		protected bool _lavoro = false;
		protected bool _readOnly = false;
		protected double _defValue = 0;
		protected double _value = 0;
		protected double _minValue = 0;
		protected double _maxValue = 0;

        protected int _id = -1;
		protected Type _parType = typeof(Int32);
		
        protected bool _visible = true;
		
        protected string _name = string.Empty;
		protected string _displayName = string.Empty;
		protected string _description = string.Empty;
		
        /// <summary>
        /// A Resolution of 1 makes raw and display values equal, and both conversion methods then
        /// skip the arithmetic.
        /// </summary>
        protected double _resolution = 1;
		protected double _stepValue = 1;
		#endregion

		public PxParameterData()
		{
		}

		#region Repository
		/// <summary>
		/// ParType is a Type reference and is shared with the source; every other property is a
		/// value or an immutable string.
		/// </summary>
		public PxParameterData Clone()
		{
			PxParameterData clone = new PxParameterData();

			clone.Id = this.Id;
			clone.ParType = this.ParType;
			clone.Lavoro = this.Lavoro;
			clone.Name = this.Name;
			clone.DisplayName = this.DisplayName;
			clone.Description = this.Description;
			clone.DefValue = this.DefValue;
			clone.Value = this.Value;
			clone.Resolution = this.Resolution;
			clone.StepValue = this.StepValue;
			clone.MinValue = this.MinValue;
			clone.MaxValue = this.MaxValue;
			clone.DecimalDigits = this.DecimalDigits;
			clone.Visible = this.Visible;
			clone.ReadOnly = this.ReadOnly;
			return clone;
		}
		#endregion

		#region Proprietà
		public int DecimalDigits
		{
			get { return _decimaldigits; }
			set { _decimaldigits = value; }
		}

		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public Type ParType
		{
			get { return _parType; }
			set { _parType = value; }
		}

		public bool Lavoro
		{
			get { return _lavoro; }
			set { _lavoro = value; }
		}

		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public virtual double DefValue
		{
			get { return _defValue; }
			set { _defValue = value; }
		}

		public virtual double Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public virtual double Resolution
		{
			get { return _resolution; }
			set { _resolution = value; }
		}

		public virtual double StepValue
		{
			get { return _stepValue; }
			set { _stepValue = value; }
		}

		public virtual double MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		public virtual double MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}
		#endregion
	}
    #endregion

    #region PxParametersCollection
    public class PxParametersCollection : List<PxParameterData>
	{
		/// <summary>
		/// Linear scan returning the first parameter with that Id, or null when none matches.
		/// </summary>
		public PxParameterData GetParameterData(Int32 id)
		{
			foreach(PxParameterData par in this)
			{
				if (par.Id == id) return par;
			}
			return null;
		}

		/// <summary>
		/// Has the same signature as List's positional indexer and hides it: through a
		/// PxParametersCollection reference, [5] finds the parameter with Id 5, not the sixth item,
		/// and yields null when absent. Through a List&lt;PxParameterData&gt; reference the
		/// positional indexer applies.
		/// </summary>
		public PxParameterData this[Int32 id]
		{
			get 
			{
				return GetParameterData(id);
			}
		}
	}
    #endregion

    #region PxParametersManager
    public class PxParametersManager
	{
		#region Proprietà
		/// <summary>
		/// Uses "." as decimal separator and is exposed as NumberFormatInfo; the load and save
		/// methods here format numbers with Provider.NumberFormatInfo instead.
		/// </summary>
		protected NumberFormatInfo _ni;
		protected IPxParProvider _provider;
		protected PxParametersCollection _parameters = new PxParametersCollection();
		protected PxParametersCollection _orderedParameters = new PxParametersCollection();
		#endregion

		public PxParametersManager()
		{
			_ni = new System.Globalization.NumberFormatInfo();
			_ni.NumberDecimalSeparator = ".";
		}

		#region Properties
		public NumberFormatInfo NumberFormatInfo
		{
			get { return _ni; }
			set { _ni = value; }
		}

		public IPxParProvider Provider
		{
			get
			{
				return _provider;
			}
			set
			{
				_provider = value;
			}
		}

		public PxParametersCollection Parameters
		{
			get { return _parameters; }
		}

		public PxParametersCollection OrderedParameters
		{
			get { return _orderedParameters; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Appends one parameter per Parameter element without clearing Parameters. An element is
		/// taken only when Id, Name, DefValue and Description are non-empty and Type is present;
		/// other attributes keep their defaults when absent, and DisplayName falls back to Name.
		/// Returns false only for a missing file: a parse error is logged at Info level, earlier
		/// parameters stay, and true is still returned.
		/// </summary>
		public virtual bool LoadDefinitions(string fileName)
		{
			if ( File.Exists(fileName) == false) 
			{
				return false;
			}

			// Provider must be set before this call: it is read outside the try, so a null
			// Provider throws to the caller.
			NumberFormatInfo niProvider = Provider.NumberFormatInfo;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(fileName);

                XmlNodeList nodeList = doc.GetElementsByTagName("Parameter");
				foreach(XmlNode child in nodeList)
				{
					XmlAttribute attId = child.Attributes["Id"];
                    if (attId != null && !String.IsNullOrEmpty(attId.Value))
                    {
                        XmlAttribute attType = child.Attributes["Type"];
                        if (attType != null)
                        {
                            XmlAttribute attName = child.Attributes["Name"];
                            if (attName != null && !String.IsNullOrEmpty(attName.Value))
                            {
                                XmlAttribute attDName = child.Attributes["DisplayName"];
                                XmlAttribute attDef = child.Attributes["DefValue"];
                                if (attDef != null && !String.IsNullOrEmpty(attDef.Value))
                                {
                                    XmlAttribute attDesc = child.Attributes["Description"];
                                    if (attDesc != null && !String.IsNullOrEmpty(attDesc.Value))
                                    {
                                        XmlAttribute attRes = child.Attributes["Resolution"];
                                        XmlAttribute attLav = child.Attributes["Lavoro"];
                                        XmlAttribute attStep = child.Attributes["StepValue"];
                                        XmlAttribute attMin = child.Attributes["MinValue"];
                                        XmlAttribute attMax = child.Attributes["MaxValue"];
                                        XmlAttribute attDec = child.Attributes["DecimalDigits"];
                                        XmlAttribute attVis = child.Attributes["Visible"];
                                        XmlAttribute attRo = child.Attributes["ReadOnly"];

                                        PxParameterData par = new PxParameterData();
                                        par.Id = Convert.ToInt32(attId.Value);
                                        // Type.GetType returns null for a name it can't resolve,
                                        // leaving ParType null. A name without an assembly, as
                                        // SaveDefinitions writes, resolves for types in the core
                                        // library or the calling assembly.
                                        par.ParType = Type.GetType(attType.Value);
                                        par.DefValue = Convert.ToDouble(attDef.Value, Provider.NumberFormatInfo);
                                        par.Name = attName.Value;
                                        par.DisplayName = par.Name;
                                        if (attDName != null && !String.IsNullOrEmpty(attDName.Value))
                                        {
                                            par.DisplayName = attDName.Value;
                                        }
                                        if (attLav != null && !String.IsNullOrEmpty(attLav.Value)) par.Lavoro = Convert.ToBoolean(attLav.Value);
                                        if (attRes != null && !String.IsNullOrEmpty(attRes.Value)) par.Resolution = Convert.ToDouble(attRes.Value, niProvider);
                                        if (attStep != null && !String.IsNullOrEmpty(attStep.Value)) par.StepValue = Convert.ToDouble(attStep.Value, niProvider);
                                        if (attMin != null && !String.IsNullOrEmpty(attMin.Value)) par.MinValue = Convert.ToDouble(attMin.Value, niProvider);
                                        if (attMax != null && !String.IsNullOrEmpty(attMax.Value)) par.MaxValue = Convert.ToDouble(attMax.Value, niProvider);
                                        if (attDec != null && !String.IsNullOrEmpty(attDec.Value)) par.DecimalDigits = Convert.ToInt32(attDec.Value, niProvider);
                                        if (attVis != null && !String.IsNullOrEmpty(attVis.Value)) par.Visible = Convert.ToBoolean(attVis.Value);
                                        if (attRo != null && !String.IsNullOrEmpty(attRo.Value)) par.ReadOnly = Convert.ToBoolean(attRo.Value);
                                        par.Description = attDesc.Value;
                                        this.Parameters.Add(par);
                                    }
                                }
                            }
                        }
                    }
				}
			}
			catch (Exception ex)
			{
                PxLogService.Info("Errore lettura dati parametri (" + ex.Message + ")");
			}
			UpdateList();
			return true;
		}
		
		/// <summary>
		/// Loads a definitions file, first creating it with an empty nodeName root when it is
		/// missing, and returns its single nodeName element emptied, or null when that element is
		/// missing or repeated. The parameters, alarms and IO managers save through it.
		/// </summary>
		internal static XmlNode LoadDefinitionsNode(string filename, string nodeName)
		{
			// The new file gets just the XML declaration and a nodeName node, so the lookup below
			// finds exactly one element.
			if (!File.Exists(filename))
			{
				PxXmlOutput output = new PxXmlOutput();
				output.XmlDeclaration().Node(nodeName);
				output.GetXmlDocument().Save(filename);
			}

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(filename);

			XmlNodeList nodeList = doc.GetElementsByTagName(nodeName);
			if (nodeList.Count != 1)
			{
				return null;
			}
			// RemoveAll also strips the element's own attributes, not just its children.
			nodeList[0].RemoveAll();
			return nodeList[0];
		}

		/// <summary>
		/// Writes every definition attribute LoadDefinitions reads, with numbers formatted by
		/// Provider.NumberFormatInfo so they parse back in the same format. Value is not written
		/// here; Save stores it. Any exception, including one from a null Provider, is logged and
		/// yields false.
		/// </summary>
		public virtual bool SaveDefinitions(string filename)
		{
			try
			{
                XmlNode parNode = LoadDefinitionsNode(filename, "Parameters");
                if (parNode == null)
                {
                    return false;
                }
                XmlDocument doc = parNode.OwnerDocument;
				foreach(PxParameterData par in Parameters)
				{
                    XmlNode node = doc.CreateNode(XmlNodeType.Element, "Parameter", null);
					XmlAttribute a = null;

					a = doc.CreateAttribute("Id");
					a.Value = par.Id.ToString();
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Type");
					// Type.ToString gives the full name without assembly, such as System.Int32.
					a.Value = par.ParType.ToString();
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Name");
					a.Value = par.Name;
					node.Attributes.Append(a);

					a = doc.CreateAttribute("DisplayName");
					a.Value = par.DisplayName;
					node.Attributes.Append(a);

					a = doc.CreateAttribute("DefValue");
					a.Value = par.DefValue.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Description");
					a.Value = par.Description;
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Resolution");
					a.Value = par.Resolution.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Lavoro");
					a.Value = par.Lavoro.ToString();
					node.Attributes.Append(a);

					a = doc.CreateAttribute("StepValue");
					a.Value = par.StepValue.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("MinValue");
					a.Value = par.MinValue.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("MaxValue");
					a.Value = par.MaxValue.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("DecimalDigits");
					a.Value = par.DecimalDigits.ToString(Provider.NumberFormatInfo);
					node.Attributes.Append(a);

					a = doc.CreateAttribute("ReadOnly");
					a.Value = par.ReadOnly.ToString();
					node.Attributes.Append(a);

					a = doc.CreateAttribute("Visible");
					a.Value = par.Visible.ToString();
					node.Attributes.Append(a);

                    parNode.AppendChild(node);
				}
				doc.Save(filename);
			}
			catch (Exception e)
			{
                PxLogService.Error(e.Message, e);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Applies stored values to parameters already defined, matching by Id; elements with no
		/// Value and Ids with no definition are skipped. Nothing is sent to the provider here. On
		/// an error the values applied so far stay, the error is logged and false is returned.
		/// </summary>
		public virtual bool Load(string fileName)
		{
			if (File.Exists(fileName) == false) 
			{
				return false;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(fileName);

				XmlNodeList nodeList = doc.GetElementsByTagName("Parameter");
				foreach(XmlNode child in nodeList)
				{
					XmlAttribute attId = child.Attributes["Id"];
                    if (attId != null && !String.IsNullOrEmpty(attId.Value))
                    {
                        XmlAttribute attVal = child.Attributes["Value"];
                        if (attVal != null && !String.IsNullOrEmpty(attVal.Value))
                        {
                            Int32 id = Convert.ToInt32(attId.Value);
                            PxParameterData data = Parameters.GetParameterData(id);
                            if (data != null)
                            {
                                data.Value = Convert.ToDouble(attVal.Value, Provider.NumberFormatInfo);
                            }
                        }
                    }
				}
			}
			catch (Exception e)
			{
                PxLogService.Error(e.Message, e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes only Id and Value for each parameter, replacing any existing file. With no try
		/// block, I/O errors or a null Provider propagate to the caller; otherwise it returns true.
		/// </summary>
		public virtual bool Save(string fileName)
		{
			PxXmlOutput output = new PxXmlOutput();
			output.XmlDeclaration().Node("Parameters").Within();
			foreach(PxParameterData par in Parameters)
			{
				output
					.Node("Parameter")
					.Attribute("Id", par.Id.ToString())
					.Attribute("Value", par.Value.ToString(Provider.NumberFormatInfo));
			}
			output.EndWithin();

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            output.GetXmlDocument().Save(fileName);
			return true;
		}

        /// <summary>
        /// Changes only the in-memory values; nothing reaches the provider until WriteAllParValues
        /// or WriteParValue runs.
        /// </summary>
        public virtual void SetDefaultValues()
        {
            foreach (PxParameterData data in _parameters)
            {
                data.Value = data.DefValue;
            }
        }

        /// <summary>
        /// ValuesReaded fires once after every parameter has been read, not per parameter.
        /// </summary>
        public virtual void ReadAllParValues()
        {
            foreach (PxParameterData data in Parameters)
            {
                ReadParValue(data);
            }
            RaiseValuesReaded(new ParametersEventArgs());
        }

        /// <summary>
        /// Each write may clamp and so change that parameter's Value; ValuesWrited fires once at
        /// the end.
        /// </summary>
        public virtual void WriteAllParValues()
        {
            foreach (PxParameterData data in Parameters)
            {
                WriteParValue(data, data.Value);
            }
            RaiseValuesWrited(new ParametersEventArgs());
        }

		/// <summary>
		/// Clamps val to the limits when they differ, storing the clamped value into par.Value; an
		/// in-range val is written without updating par.Value. The result is multiplied by
		/// Resolution for the provider. Example: limits 0 to 100, Resolution 10, val 150 give
		/// par.Value 100 and a raw write of 1000. A null par or Provider does nothing.
		/// </summary>
		public virtual void WriteParValue(PxParameterData par, double val)
		{
			if (par == null) 
			{
				return;
			}
			if (Provider == null)
			{
				return;
			}

			double valueToWrite = val;
            if (par.MinValue != par.MaxValue)
            {
                if (valueToWrite < par.MinValue)
                {
                    valueToWrite = par.MinValue;
                    par.Value = valueToWrite;
                }
                if (valueToWrite > par.MaxValue)
                {
                    valueToWrite = par.MaxValue;
                    par.Value = valueToWrite;
                }
            }

			if (par.Resolution != 1)
			{
				valueToWrite *= par.Resolution;
			}

			Provider.WriteParameter(par, valueToWrite);
		}

		/// <summary>
		/// Returns Double.MinValue, leaving par untouched, when par or Provider is null. Otherwise
		/// divides the raw value by Resolution, rounds to DecimalDigits, and stores and returns the
		/// result. Example: raw 1234 with Resolution 10 gives 123.4, kept with DecimalDigits 1 and
		/// rounded to 123 with 0. Math.Round sends midpoints to even, so 2.5 becomes 2.
		/// </summary>
		public virtual double ReadParValue(PxParameterData par)
		{
			if (par == null) 
			{
				return Double.MinValue;
			}
            if (Provider == null)
			{
				return Double.MinValue;
			}

			double val = Provider.ReadParameter(par);
            if (par.Resolution != 1)
            {
                par.Value = val / par.Resolution;
            }
            else
            {
                par.Value = val;
            }
            if (par.DecimalDigits > 0)
            {
                par.Value = Math.Round(par.Value, par.DecimalDigits);
            }
            else
            {
                double vv = par.Value;
                par.Value = Math.Round(vv);
            }
            return par.Value;
        }

        /// <summary>
        /// Empty hooks for subclasses; LoadDefinitions calls UpdateList when loading ends, even
        /// after a failure.
        /// </summary>
        public virtual void UpdateList() { }
        protected virtual void UpdateOrderedList() { }

        public event ValuesReaded ValuesReaded;
        protected void RaiseValuesReaded(ParametersEventArgs e)
        {
            if (ValuesReaded != null)
            {
                ValuesReaded(this, e);
            }
        }

        public event ValuesWrited ValuesWrited;
        protected void RaiseValuesWrited(ParametersEventArgs e)
        {
            if (ValuesWrited != null)
            {
                ValuesWrited(this, e);
            }
        }
		#endregion
	}
    #endregion

	#region ParametersEventArgs
    /// <summary>
    /// Carries no data; ReadAllParValues and WriteAllParValues raise their events with a fresh
    /// instance.
    /// </summary>
    public class ParametersEventArgs : EventArgs
    {
    }
    #endregion
}
