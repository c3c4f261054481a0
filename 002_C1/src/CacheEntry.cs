/// <summary>
/// Records one change to a row: the stored value, the change kind, an ordinal, a version and a
/// source, with a Next field for chaining entries. Equality and hashing use only Version, Kind and
/// Store, so Value, Ordinal, Source and Next never affect them. Only Source and Next can change
/// after construction.
/// </summary>
internal class CacheEntry<T> : System.IEquatable<CacheEntry<T>> {
 private Row<T> row;
 public SourceInfo Source;
 private object value;
 private long version;
 private ChangeKind kind;
 private int ordinal;
 public CacheEntry<T> Next;
 public Row<T> Store { 
  get{
   return row;
   }
  private set {
   row = value;
   }
 }
 public T Item { 
  get{
   // The cast throws if Value holds something other than a T.
   return (T) Value;
   }
 }
 public object Value { 
  get{
   return this.value;
   }
  private set {
   this.value = value;
   }
 }
 public long Version { 
  get{
   return version;
   }
  private set {
   version = value;
   }
 }
 public ChangeKind Kind { 
  get{
   return kind;
   }
  private set {
   kind = value;
   }
 }
 public int Ordinal { 
  get{
   return ordinal;
   }
  private set {
   ordinal = value;
   }
 }
 public CacheEntry(Row<T> row, object value, ChangeKind kind, int ordinal, long version, SourceInfo source) {
  Value=value;
  // A Moved entry keeps Store null, so its equality and hash depend on Version and Kind alone.
  if (kind!=ChangeKind.Moved) Store=row;
  Version = version;
  Kind = kind;
  Ordinal = ordinal;
  this.Source=source;
 }
 public override string ToString() {
  return $"{'{'} Item = {Store}, Type = {Kind}, Ordinal = {Ordinal} {'}'}";
 }
 public bool Equals(CacheEntry<T> obj) {
  return obj.Version==Version && obj.Kind==Kind && object.Equals(obj.Store, Store);
 }
 public override bool Equals(object obj) {
  // The exact-type check means instances of a derived type never compare equal here.
  if (obj.GetType()!=typeof(CacheEntry<T>)) return false;
  return Equals((CacheEntry<T>) obj);
 }
 public override int GetHashCode() {
  int hash = 0;
  // A null Store contributes zero to the hash, which matches Equals treating two null Stores as
  // equal.
  if (Store!=null) hash = Store.GetHashCode();
  hash = hash * 397 ^ Version.GetHashCode();
  hash = hash * 397 ^ Kind.GetHashCode();
  return hash;
 }
 public static bool operator == (CacheEntry<T> left, CacheEntry<T> right) {
  return object.Equals(left, right);
 }
 public static bool operator != (CacheEntry<T> left, CacheEntry<T> right) {
  return !object.Equals(left, right);
 }
}
