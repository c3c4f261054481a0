// Stand-in for the document engine's named, owned object base (C1.WPF.Document): a name, an owning collection,
// and the copy contract that named collections use.
namespace C1.WPF.Document
{
    /// <summary>
    /// An object with a name that belongs to a collection.
    /// </summary>
    public abstract class NamedObject : INamedObject, IOwnedObject, ICloneableObject
    {
        private string _name;

        /// <summary>Gets or sets the name.</summary>
        public string Name
        {
            get { return _name; }
            set { SetName(value); }
        }

        /// <summary>Stores a new name.</summary>
        protected virtual void SetName(string value)
        {
            _name = value;
        }

        /// <summary>Gets or sets the owning collection.</summary>
        public object Owner { get; set; }

        /// <summary>Creates an object of the same type.</summary>
        public abstract object CreateSame();

        /// <summary>Copies the values of another object.</summary>
        public abstract void AssignFrom(object source);
    }
}
