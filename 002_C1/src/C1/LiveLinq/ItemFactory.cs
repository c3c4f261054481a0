/*
 * Base for item creators, also usable untyped through IFactory. The static constructor sets
 * Default to a DefaultItemFactory<T> only when GetParameterlessConstructor(true) finds a
 * constructor for T; otherwise Default stays null.
 */
namespace C1.LiveLinq {
    using System;

    internal abstract class ItemFactory<T> : IFactory {
        public static readonly ItemFactory<T> Default;

        static ItemFactory() {
            if (typeof(T).GetParameterlessConstructor(true) != null) {
                Default = Activator.CreateInstance(typeof(DefaultItemFactory<>).MakeGenericType(typeof(T))) as ItemFactory<T>;
            }
        }

        public virtual bool CanCreate {
            get { return true; }
        }

        public abstract T Create();

        object IFactory.Create() {
            return Create();
        }
    }
}
