/*
 * Describes the properties a property grid shows for camera nodes, and the event data that carries
 * their values. PropertySpec holds one property's display name, internal node name, node kind,
 * visibility, type name, category, description, default value, editor and converter type names,
 * read-only flag and an optional node map. Its many constructors all funnel into the nine-argument
 * constructor, turning Type arguments into assembly-qualified names on the way.
 * PropertySpecOptions adds a list of allowed strings, which PropertySpecOptionsTypeConverter hands
 * to the grid as its standard values. PropertySpecEventArgs pairs a spec with a value that
 * handlers can read or replace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using SpinnakerNET;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WinFormControls
{
  /// <summary>
  /// RefreshProperties.Repaint asks a property grid that shows this object to repaint after a value
  /// changes.
  /// </summary>
  [RefreshProperties(RefreshProperties.Repaint)]
  internal class PropertySpec: INotifyPropertyChanged
  {
      /// <summary>
      /// Raised only by the DefaultValue setter; every other setter changes its field without
      /// notice.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Does nothing when no handler is attached, so setting DefaultValue on an unwatched spec is
      /// a plain assignment.
      /// </summary>
      private void NotifyPropertyChanged(String info)
      {
          if (PropertyChanged != null)
          {
              PropertyChanged(this, new PropertyChangedEventArgs(info));
          }
      }

      // Local member variables
      private Attribute[] attributes = null;
    private String category = null;
    private Object defaultValue;
    private String description = null;
    private String editor = null;
    private String name = null;
    /// <summary>
    /// Held as a type name string, not a Type; the overloads that take a Type store its
    /// AssemblyQualifiedName here.
    /// </summary>
    private String type = null;
    /// <summary>
    /// Also a type name string, and null unless a constructor that chains through the
    /// editor-and-converter overload sets it.
    /// </summary>
    private String typeConverter = null;
    /// <summary>
    /// Chooses how ComboBoxConverter and ValueEditor treat the node: IEnum, IFloat, IInteger and
    /// ICommand each get their own handling there.
    /// </summary>
    private NodeType interfacetype;
    bool isreadonly;
    Visibility visibility;
    /// <summary>
    /// Set only by the constructors that take a node map; otherwise it stays null, yet the lookups
    /// by InternalName need it.
    /// </summary>
    NodeMap nodemap;
    /// <summary>
    /// Key used to fetch the node from nodemap, kept apart from the display Name.
    /// </summary>
    string internalname;

    // Public accessor methods
    public Attribute[] Attributes { get { return attributes; } set { attributes = value; } }
    public String Category { get { return category; } set { category = value; } }
    public Visibility NodeVisibility { get { return visibility; } set { visibility = value; } }
    public Object DefaultValue { 
      get { 
         return defaultValue; 
      } 
      
      set 
      { 
         defaultValue = value; 
         NotifyPropertyChanged("DefaultValue");
      } 
    }
    public String ConverterTypeName { get { return typeConverter; } set { typeConverter = value; } }
    public String Description { get { return description; } set { description = value; } }
    public String EditorTypeName { get { return editor; } set { editor = value; } }
    public String Name { get { return name; } set { name = value; } }
    public String InternalName { get { return internalname; } set { internalname = value; } }
    public enum NodeType
    {
      IInteger,
      IFloat,
      IString,
      IEnum,
      IBool,
      ICommand,      
    }
    public NodeType InterfaceType { get { return interfacetype; } set { interfacetype = value; } }
    public String TypeName { get { return type; } set { type = value; } }
    public bool IsReadOnly { get { return isreadonly; } set { isreadonly = value; } }
    /// <summary>
    /// Read-only, so the map can be supplied only through a constructor.
    /// </summary>
    public NodeMap NodeMap {get { return nodemap; } }
    // Constructors

    public PropertySpec(string name, string internalname, NodeType interfacetype, Visibility visibility, string type, bool isreadonly) : this(name, internalname, interfacetype, visibility, type, null, null, null, isreadonly) { }

    /// <summary>
    /// Reads type.AssemblyQualifiedName, so type must not be null; a spec built this way is
    /// writable.
    /// </summary>
    public PropertySpec(string name, string internalname, NodeType interfacetype, Visibility visibility, Type type) : this(name, internalname,interfacetype, visibility, type.AssemblyQualifiedName, null, null, null, false) { }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category) : this(name, internalname,interfacetype, visibility, type, category, null, null, false) { }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category, string description, bool isreadonly) : this(name, internalname,interfacetype, visibility, type, category, description, null, isreadonly) { }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, Type type, string category, string description, bool isreadonly) : this(name, internalname,interfacetype, visibility, type.AssemblyQualifiedName, category, description, null, isreadonly) { }

    /// <summary>
    /// Every other constructor ends here. Attributes start null, and editor, converter and node map
    /// stay null unless a longer overload sets them afterwards.
    /// </summary>
    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category, string description, Object defaultValue, bool isreadonly)
    {
        this.name = name;
        this.internalname = internalname;
        this.interfacetype = interfacetype;
        this.visibility = visibility;
        this.type = type;
        this.category = category;
        this.description = description;
        this.defaultValue = defaultValue;
        this.isreadonly = isreadonly;
        this.attributes = null;
    }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, Type type, string category, string description, Object defaultValue, bool isreadonly) : this(name, internalname, interfacetype, visibility, type.AssemblyQualifiedName, category, description, defaultValue, isreadonly) { }

    /// <summary>
    /// Runs the nine-argument constructor first, then adds the editor and converter type names.
    /// </summary>
    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category, string description, Object defaultValue, string editor, string typeConverter, bool isreadonly) : this(name, internalname, interfacetype, visibility, type, category, description, defaultValue, isreadonly)
    {
      this.editor = editor;
      this.typeConverter = typeConverter;
    }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, Type type, string category, string description, Object defaultValue, string editor, string typeConverter, bool isreadonly) : this(name, internalname, interfacetype, visibility, type.AssemblyQualifiedName, category, description, defaultValue, editor, typeConverter, isreadonly) { }

    /// <summary>
    /// editor must not be null, because its AssemblyQualifiedName is read while the call chains.
    /// </summary>
    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category, string description, Object defaultValue, Type editor, string typeConverter, bool isreadonly) : this(name, internalname,interfacetype, visibility, type, category, description, defaultValue, editor.AssemblyQualifiedName, typeConverter, isreadonly) { }
    /// <summary>
    /// One of two overloads that store a node map; it is assigned after the chained constructors
    /// finish.
    /// </summary>
    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, Type type, string category, string description, Object defaultValue, Type editor, string typeConverter, bool isreadonly, NodeMap nodeMap) : this(name, internalname, interfacetype, visibility, type.AssemblyQualifiedName, category, description, defaultValue, editor.AssemblyQualifiedName, typeConverter, isreadonly) { nodemap = nodeMap; }
      /// <summary>
      /// The converter is taken as a Type and must not be null; the map is stored last.
      /// </summary>
      public PropertySpec(string name, string internalname, NodeType interfacetype, Visibility visibility, string type, string category, string description, Object defaultValue, string editor, Type typeConverter, bool isreadonly, NodeMap map) : this(name, internalname, interfacetype, visibility, type, category, description, defaultValue, editor, typeConverter.AssemblyQualifiedName, isreadonly) { nodemap = map; }
      /// <summary>
      /// Always writable, because it passes false for the read-only flag.
      /// </summary>
      public PropertySpec(string name, string internalname, NodeType interfacetype, Visibility visibility, Type type, string category, string description, Object defaultValue, string editor, Type typeConverter) : this(name, internalname, interfacetype, visibility,  type.AssemblyQualifiedName, category, description, defaultValue, editor, typeConverter.AssemblyQualifiedName, false) { }

    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, string type, string category, string description, Object defaultValue, Type editor, Type typeConverter, bool isreadonly) : this(name, internalname,interfacetype, visibility, type, category, description, defaultValue, editor.AssemblyQualifiedName, typeConverter.AssemblyQualifiedName, isreadonly) { }
    public PropertySpec(string name, string internalname, NodeType interfacetype,Visibility visibility, Type type, string category, string description, Object defaultValue, Type editor, Type typeConverter, bool isreadonly) : this(name, internalname, interfacetype,visibility, type.AssemblyQualifiedName, category, description, defaultValue, editor.AssemblyQualifiedName, typeConverter.AssemblyQualifiedName, isreadonly) { }


  }

  /// <summary>
  /// A string property whose allowed values come from ValuesList rather than from a node.
  /// </summary>
  internal class PropertySpecOptions : PropertySpec
  {
      /// <summary>
      /// Starts empty; whatever it holds when the grid asks is exactly what the converter returns.
      /// </summary>
      public List<String> ValuesList = new List<String>();

       /// <summary>
       /// Stores String's assembly-qualified name and points the converter at
       /// PropertySpecOptionsTypeConverter, so the grid offers ValuesList.
       /// </summary>
       public PropertySpecOptions(string name, string internalname, NodeType interfacetype, Visibility visibility) : base(name, internalname, interfacetype, visibility, typeof(String))
      {
          this.ConverterTypeName = typeof(PropertySpecOptionsTypeConverter).AssemblyQualifiedName;
      }

      /// <summary>
      /// Unlike the first overload, this one stores the short type name "System.String" produced by
      /// ToString.
      /// </summary>
      public PropertySpecOptions(string name, string internalname, NodeType interfacetype, Visibility visibility, string category, string description) : base(name, internalname, interfacetype,visibility, typeof(String).ToString(), category, description, false)
      {
          this.ConverterTypeName = typeof(PropertySpecOptionsTypeConverter).AssemblyQualifiedName;
      }
      /// <summary>
      /// Uses the supplied converter in place of PropertySpecOptionsTypeConverter, with an empty
      /// editor name, and stores the given map through the overload that keeps it.
      /// </summary>
      public PropertySpecOptions(string name, string internalname, NodeType interfacetype, Visibility visibility, string category, string description, Type converter, NodeMap map) : base(name, internalname, interfacetype, visibility, typeof(String).ToString(), category, description, null, "", converter, false, map)
      {

      }

  }
    
  internal class PropertySpecOptionsTypeConverter : StringConverter
  {
      public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
      {
          return true;
      }

      public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
          if (context == null) return null;
          if (context.PropertyDescriptor == null) return null;
          if (context.PropertyDescriptor.ComponentType == null) return null;
          // The match is on the type's name only, so a subclass with another name gets no list,
          // and null tells the grid there are no choices.
          if (context.PropertyDescriptor.ComponentType.Name != "PropertySpecOptions") return null;

          // Past the name check, the descriptor must be a PropertyBag.PropertySpecDescriptor and
          // its item a PropertySpecOptions, or these casts throw.
          PropertyBag.PropertySpecDescriptor ownerDescriptor = (PropertyBag.PropertySpecDescriptor)context.PropertyDescriptor;
          PropertySpecOptions s = (PropertySpecOptions)ownerDescriptor.GetItem();
          return new StandardValuesCollection(s.ValuesList);
      }

  }


  internal class PropertySpecEventArgs: EventArgs, INotifyPropertyChanged
  {
      public event PropertyChangedEventHandler PropertyChanged;
      
      private void NotifyPropertyChanged(String info)
      {
          if (PropertyChanged != null)
          {
              PropertyChanged(this, new PropertyChangedEventArgs(info));
          }
      }

      private PropertySpec property = null;
      private Object val = null;
      /// <summary>
      /// Value is writable so that a handler can supply or replace the value for Property.
      /// </summary>
      public PropertySpecEventArgs(PropertySpec property, Object val)
      {
          this.property = property;
          this.val = val;

      }

      public PropertySpec Property {get { return property; } }
      /// <summary>
      /// Setting Value raises PropertyChanged for "Value", while Property stays fixed after
      /// construction.
      /// </summary>
      public Object Value {get { return val; } set { val = value; NotifyPropertyChanged("Value"); } }
  }
}
