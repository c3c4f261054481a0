/*
 * A shared listener that ignores every start, stop and clear request.
 */
using C1.LiveLinq.Listeners;


internal class NoOpListener<TBase> : IListener<TBase>
{
  /// <summary>
  /// The private constructor leaves Instance as the only object of each closed type.
  /// </summary>
  private NoOpListener() { }

  public void StartListening(TBase item) { }

  public void StopListening(TBase item) { }

  public void Clear() { }
  
  public static readonly NoOpListener<TBase> Instance = new NoOpListener<TBase>();
}
