using System;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;
using System.ComponentModel;

namespace SimulationRequest.xml
{
    #region Collections
    /// <summary>
    /// Typed wrapper over ArrayList so XmlSerializer can fill it from repeated Variable elements.
    /// The typed Add, Insert and Remove members hide the ArrayList ones only for callers holding a
    /// VariableCollection; through an ArrayList reference any object can still be stored.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Serializable()]
    public class VariableCollection : ArrayList
    {
        /// <summary>
        /// Returns the same instance it was given, so a caller can add and keep configuring it in
        /// one expression.
        /// </summary>
        public Variable Add(Variable obj)
        {
            base.Add(obj);
            return obj;
        }

        public Variable Add()
        {
            return Add(new Variable());
        }

        public void Insert(int index, Variable obj)
        {
            base.Insert(index, obj);
        }

        public void Remove(Variable obj)
        {
            base.Remove(obj);
        }

        /// <summary>
        /// The getter casts every element to Variable, so a non-Variable stored through the base
        /// ArrayList throws InvalidCastException here.
        /// </summary>
        public new Variable this[int index]
        {
            get
            {
                return (Variable)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
    }
    

    /// <summary>
    /// Typed wrapper over ArrayList for repeated Code elements, with the same rules as
    /// VariableCollection: typing is enforced only through this class's own members.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Serializable()]
    public class CodeCollection : ArrayList
    {
        public Code Add(Code obj)
        {
            base.Add(obj);
            return obj;
        }

        public Code Add()
        {
            return Add(new Code());
        }

        public void Insert(int index, Code obj)
        {
            base.Insert(index, obj);
        }

        public void Remove(Code obj)
        {
            base.Remove(obj);
        }

        /// <summary>
        /// The getter casts every element to Code, so a non-Code stored through the base ArrayList
        /// throws InvalidCastException here.
        /// </summary>
        public new Code this[int index]
        {
            get
            {
                return (Code)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
    }
    

    #endregion

    #region Root Element
    /// <summary>
    /// Root of the simulation request document. Every element and attribute lives in the declared
    /// XML namespace, so a document without that namespace does not bind to this type.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "SimulationInfos", Namespace = "http://tempuri.org/SimulationRequest.xsd", IsNullable = false)]
    [Serializable()]
    public class SimulationInfos
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "ProjectId", DataType = "int")]
        public int __ProjectId;

        /// <summary>
        /// XmlSerializer writes the ProjectId attribute only when this flag is true, and sets it on
        /// reading when the attribute is present. Writing the field directly skips the flag, so the
        /// value is dropped on output. Each other xxxSpecified flag below follows the same rule.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __ProjectIdSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "NbOfRecordsToSimulate", DataType = "int")]
        public int __NbOfRecordsToSimulate;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __NbOfRecordsToSimulateSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "DelayBetweenQuestions", DataType = "double")]
        public double __DelayBetweenQuestions;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __DelayBetweenQuestionsSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "EnableBackwardSkips", DataType = "boolean")]
        public bool __EnableBackwardSkips;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __EnableBackwardSkipsSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "CreateNewRecords", DataType = "boolean")]
        public bool __CreateNewRecords;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __CreateNewRecordsSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "AgentId", DataType = "int")]
        public int __AgentId;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __AgentIdSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "SimulationSeed", DataType = "int")]
        public int __SimulationSeed;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __SimulationSeedSpecified;

        /// <summary>
        /// Strings have no Specified flag: a null value is simply left out of the XML.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "NamingService", DataType = "string")]
        public string __NamingService;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "WorkingDirectory", DataType = "string")]
        public string __WorkingDirectory;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "HasDefaultDistribution", DataType = "boolean")]
        public bool __HasDefaultDistribution;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __HasDefaultDistributionSpecified;

        /// <summary>
        /// Left null until first read through the Variables property. Serializing while it is still
        /// null writes no Variables element.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlElement(ElementName = "Variables", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, Type = typeof(Variables), Namespace = "http://tempuri.org/SimulationRequest.xsd")]
        public Variables __Variables;

        /// <summary>
        /// The public properties are XmlIgnore'd so each value is serialized once, through its
        /// public field. The setter also raises the Specified flag, so assigning even the default 0
        /// makes the attribute appear in the output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int ProjectId
        {
            get
            {
                return __ProjectId;
            }
            set
            {
                __ProjectId = value;
                __ProjectIdSpecified = true;
            }
        }

        /// <summary>
        /// The setter sets the Specified flag, so a count of 0 is still written to the XML once
        /// assigned.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int NbOfRecordsToSimulate
        {
            get
            {
                return __NbOfRecordsToSimulate;
            }
            set
            {
                __NbOfRecordsToSimulate = value;
                __NbOfRecordsToSimulateSpecified = true;
            }
        }

        /// <summary>
        /// The setter sets the Specified flag, so a delay of 0 is still written to the XML once
        /// assigned.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DelayBetweenQuestions
        {
            get
            {
                return __DelayBetweenQuestions;
            }
            set
            {
                __DelayBetweenQuestions = value;
                __DelayBetweenQuestionsSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableBackwardSkips
        {
            get
            {
                return __EnableBackwardSkips;
            }
            set
            {
                __EnableBackwardSkips = value;
                __EnableBackwardSkipsSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateNewRecords
        {
            get
            {
                return __CreateNewRecords;
            }
            set
            {
                __CreateNewRecords = value;
                __CreateNewRecordsSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int AgentId
        {
            get
            {
                return __AgentId;
            }
            set
            {
                __AgentId = value;
                __AgentIdSpecified = true;
            }
        }

        /// <summary>
        /// The setter sets the Specified flag, so a seed of 0 is still written to the XML once
        /// assigned and can be told apart from an absent seed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int SimulationSeed
        {
            get
            {
                return __SimulationSeed;
            }
            set
            {
                __SimulationSeed = value;
                __SimulationSeedSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string NamingService
        {
            get
            {
                return __NamingService;
            }
            set
            {
                __NamingService = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string WorkingDirectory
        {
            get
            {
                return __WorkingDirectory;
            }
            set
            {
                __WorkingDirectory = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasDefaultDistribution
        {
            get
            {
                return __HasDefaultDistribution;
            }
            set
            {
                __HasDefaultDistribution = value;
                __HasDefaultDistributionSpecified = true;
            }
        }

        /// <summary>
        /// Never returns null: the first read creates an empty Variables. After that read,
        /// serialization emits an empty Variables element even if nothing was added.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Variables Variables
        {
            get
            {
                if (__Variables == null)
                {
                    __Variables = new Variables();
                }
                return __Variables;
            }
            set
            {
                __Variables = value;
            }
        }
    }
    #endregion
    /// <summary>
    /// Wraps the Variable list so the XML has a Variables element holding repeated Variable
    /// children.
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "Variables", Namespace = "http://tempuri.org/SimulationRequest.xsd")]
    public class Variables
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlElement(ElementName = "Variable", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, Type = typeof(Variable), Namespace = "http://tempuri.org/SimulationRequest.xsd")]
        public VariableCollection __VariableCollection;

        /// <summary>
        /// DispId -4 marks this as the enumerator for COM clients, and the public GetEnumerator
        /// lets C# foreach iterate this type directly.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator()
        {
            return VariableCollection.GetEnumerator();
        }

        public Variable Add(Variable obj)
        {
            return VariableCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Variable this[int index]
        {
            get
            {
                return VariableCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get
            {
                return VariableCollection.Count;
            }
        }

        public void Clear()
        {
            VariableCollection.Clear();
        }
        
        /// <summary>
        /// Removes by equality, not by position. Because Variable.Equals compares Name, this
        /// removes the first variable with the same name, which may not be the one at index when
        /// names repeat. Throws ArgumentOutOfRangeException for a bad index.
        /// </summary>
        public Variable Remove(int index)
        {
            Variable oVariable;

            oVariable = VariableCollection[index];
            VariableCollection.Remove(oVariable);

            return oVariable;
        }
        
        /// <summary>
        /// The ArrayList cast makes sure this call binds to the object overload, because
        /// VariableCollection.Remove takes only Variable.
        /// </summary>
        public void Remove(object obj)
        {
            ((ArrayList)VariableCollection).Remove(obj);
        }

        /// <summary>
        /// Created on first access, so Count, Add and enumeration on a freshly deserialized or new
        /// instance never see null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public VariableCollection VariableCollection
        {
            get 
            {
                if (__VariableCollection == null)
                {
                    __VariableCollection = new VariableCollection();
                }
                return __VariableCollection;
            }
            set 
            {
                __VariableCollection = value;
            }
        }
    }
    

    [Serializable()]
    [XmlType(TypeName = "Variable", Namespace = "http://tempuri.org/SimulationRequest.xsd")]
    public class Variable
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "Name", DataType = "string")]
        public string __Name;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "Label", DataType = "string")]
        public string __Label;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlElement(ElementName = "Codes", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, Type = typeof(Codes), Namespace = "http://tempuri.org/SimulationRequest.xsd")]
        public Codes __Codes;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Name
        {
            get
            {
                return __Name;
            }
            set
            {
                __Name = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Label
        {
            get
            {
                return __Label;
            }
            set
            {
                __Label = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Codes Codes
        {
            get
            {
                if (__Codes == null)
                {
                    __Codes = new Codes();
                }
                return __Codes;
            }
            set
            {
                __Codes = value;
            }
        }
        /// <summary>
        /// Two variables are equal when their Names match, even if the labels and codes differ.
        /// Only an exact Variable type counts, so a subclass instance is never equal. GetHashCode
        /// is not overridden, so this equality does not carry over to hash-based collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool _return = false;

            if (obj != null && obj.GetType() == typeof(Variable))
            {
                _return = ((Variable)obj).Name == this.Name;
            }

            return _return;
        }
        public Variable() { }

        /// <summary>
        /// Copy constructor that deep-copies the codes, so editing the copy's codes leaves the
        /// original unchanged. The Count check reads Codes, which creates an empty Codes on the
        /// source if it had none.
        /// </summary>
        public Variable(Variable _originalVariable)
        {
            this.Name = _originalVariable.Name;
            this.Label = _originalVariable.Label;

            if (_originalVariable.Codes.Count>0)
            {
                foreach (Code c in _originalVariable.Codes.CodeCollection)
                {
                    Code newCode = new Code();
                    newCode.Name=c.Name;
                    newCode.Label=c.Label;
                    // Assigning through the property marks Distribution as specified, so the copy
                    // writes it to XML even when the source left it out.
                    newCode.Distribution=c.Distribution;
                    this.Codes.CodeCollection.Add(newCode);
                }
            }
        }
    }
    

    /// <summary>
    /// Wraps the Code list so the XML has a Codes element holding repeated Code children.
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "Codes", Namespace = "http://tempuri.org/SimulationRequest.xsd")]
    public class Codes
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlElement(ElementName = "Code", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, Type = typeof(Code), Namespace = "http://tempuri.org/SimulationRequest.xsd")]
        public CodeCollection __CodeCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator()
        {
            return CodeCollection.GetEnumerator();
        }
       
        public Code Add(Code obj)
        {
            return CodeCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Code this[int index]
        {
            get
            {
                return CodeCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get
            {
                return CodeCollection.Count;
            }
        }

        public void Clear()
        {
            CodeCollection.Clear();
        }
        
        /// <summary>
        /// Removes by equality, not by position. Because Code.Equals compares Name, a duplicate
        /// name earlier in the list is removed instead of the item at index.
        /// </summary>
        public Code Remove(int index)
        {
            Code oCode;

            oCode = CodeCollection[index];
            CodeCollection.Remove(oCode);

            return oCode;
        }
        
        /// <summary>
        /// The ArrayList cast makes sure this call binds to the object overload, because
        /// CodeCollection.Remove takes only Code.
        /// </summary>
        public void Remove(object obj)
        {
            ((ArrayList)CodeCollection).Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public CodeCollection CodeCollection
        {
            get 
            {
                if (__CodeCollection == null)
                {
                    __CodeCollection = new CodeCollection();
                }
                return __CodeCollection;
            }
            set 
            {
                __CodeCollection = value;
            }
        }
    }
    

    [Serializable()]
    [XmlType(TypeName = "Code", Namespace = "http://tempuri.org/SimulationRequest.xsd")]
    public class Code
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "Label", DataType = "string")]
        public string __Label;

        /// <summary>
        /// Answer distribution weight for this code. It is only written when
        /// __DistributionSpecified is true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "Distribution", DataType = "double")]
        public double __Distribution;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool __DistributionSpecified;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName = "Name", DataType = "string")]
        public string __Name;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Label
        {
            get
            {
                return __Label;
            }
            set
            {
                __Label = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Distribution
        {
            get
            {
                return __Distribution;
            }
            set
            {
                __Distribution = value;
                __DistributionSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Name
        {
            get
            {
                return __Name;
            }
            set
            {
                __Name = value;
            }
        }
        /// <summary>
        /// Codes compare by Name alone, matching only the exact Code type. Dictionaries and hash
        /// sets still use reference hashing, since GetHashCode is not overridden.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool _return = false;

            if (obj != null && obj.GetType() == typeof(Code))
            {
                _return = ((Code)obj).Name == this.Name;
            }

            return _return;
        }
        public Code() { }

        /// <summary>
        /// Copying through the Distribution property always marks it specified, even if the
        /// original left it unset.
        /// </summary>
        public Code(Code _originalCode)
        {
            this.Name = _originalCode.Name;
            this.Label = _originalCode.Label;
            this.Distribution = _originalCode.Distribution;
        }
    }
}
