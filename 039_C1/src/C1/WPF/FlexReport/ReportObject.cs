using System;
using System.ComponentModel;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Specifies base class of most report object.
    /// </summary>
    public abstract class ReportObject : IC1Serializable
    {
        /// <summary>
        /// Base table for report parts; derived tables add their own keys on top of Name and Tag.
        /// </summary>
        internal class ReportObjectPropsTable<T> : C1PropsTable<T>  where T : ReportObject
        {
            public ReportObjectPropsTable()
            {
                RegisterProp(NameKey, (w, c) =>w.WriteIfNotNullOrEmpty(NameKey, c.name), (r, c) => c.name = r.ReadString());
                // Tag is written only when not null and is read back as an object of whatever type
                // was stored.
                RegisterProp(TagKey, (w, c) => { if (c.tag != null) w.WriteObject(TagKey, c.tag, false, true, false); }, (r, c) => c.tag = r.ReadObject(null, null));
            }
            public const string NameKey = "Name";
            public const string TagKey = "Tag";
        }
        /// <summary>
        /// Each concrete type supplies its own table, which Serialize and Deserialize use for all
        /// keys.
        /// </summary>
        internal abstract IC1PropsTable GetPropsTable();
        #region 对象模型
        /// <summary>
        /// Gets a <see cref="C1FlexReport"/> that contains the report section.
        /// </summary>
        [Browsable(false)]
        public abstract C1FlexReport ParentReport { get; internal set; }
        internal string name;
        [DefaultValue(null)]
        /// <summary>
        /// Gets or sets the name of the report object.
        /// </summary>
        public virtual string Name
        {
            get { return this.name; }
            set
            {
                // Reference-or-value string comparison; assigning the same name does nothing and
                // calls no hook.
                if (this.name != value)
                {
                    // The hook runs while the old name is still stored, so it can see both the old
                    // and the new name.
                    OnNameChanging(value);
                    // Name is assigned before the change notice because handlers may use Name to
                    // update other objects.
                    this.name = value;//因为PropertyChanged可能会使用Name设定其他的对象，所以必须放在name前面赋值。
                    this.OnPropertyChanged();

                }
            }
        }
        internal object tag; [DefaultValue(null)]
        /// <summary>
        /// Gets or sets an arbitrary object that can be used to store custom information about the report object.
        /// </summary>
        public object Tag
        {
            get => this.tag;
            set
            {
                // Reference comparison for objects, so an equal but distinct boxed value still
                // counts as a change.
                if (this.tag != value)
                {
                    this.tag = value;
                    this.OnPropertyChanged();
                }
            }
        }
        #endregion

        #region 序列化相关方法和实现

        #region IC1Serializable interface

        void IC1Serializable.Serialize(C1WriterBase wr)
        {
            Serialize(wr);
        }

        void IC1Serializable.Deserialize(C1ReaderBase rd)
        {
            Deserialize(rd);
        }

        void IC1Serializable.ReadProp(C1ReaderBase rd)
        {
            ReadProp(rd);
        }

        #endregion IC1Serializable interface
        internal virtual void LoadLegacy(XmlNodeWrapperBase r) { }

        internal virtual void Serialize(C1WriterBase wr)
        {
            GetPropsTable().Serialize(wr, this);
        }
        internal virtual void Deserialize(C1ReaderBase rd)
        {
            GetPropsTable().Deserialize(rd, this);
        }
        internal virtual void ReadProp(C1ReaderBase rd) { }

        #endregion 序列化相关方法和实现

        #region 公共方法

        /// <summary>
        /// Creates a new instance with the same type.
        /// </summary>
        /// <returns>A new instance with the same type.</returns>
        protected internal virtual ReportObject CreateSame()=> (ReportObject)Activator.CreateInstance(this.GetType());
        /// <summary>
        /// Copies the specified object settings into the current object.
        /// </summary>
        /// <param name="source">Input object.</param>
        /// <param name="assignName">Should object name be copied too.</param>
        public virtual void AssignFrom(ReportObject source,bool assignName)
        {
            // Tag is copied by reference, and neither Tag nor Name raises a change notice here.
            this.tag = source.tag;
            if (assignName)
            {
                this.name = source.name;
            }
        }

         /// <summary>
         /// Called before the name changes, with the new name; does nothing by default.
         /// </summary>
         internal virtual void OnNameChanging(string newName)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnPropertyChanged()
        {          
            // Without a parent report the change is not reported anywhere.
            this.ParentReport?.OnReportDefinitionChanged();         
        }
        #endregion 公共方法
    }
}
