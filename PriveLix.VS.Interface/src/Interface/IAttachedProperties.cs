/*
 * Per its signature, this returns a reference-type value for key, or obtains one by calling
 * creator.
 */
namespace PriveLix.VS.Interface {
  using System;

  public interface IAttachedProperties {
    T GetOrCreateSingletonProperty<T>(object key, Func<T> creator) where T : class;
  }
}
