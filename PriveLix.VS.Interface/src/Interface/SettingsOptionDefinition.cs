/*
 * Typed key for a stored setting: T fixes the value type, and Name and IsMachineLocal compare by
 * value.
 */
namespace PriveLix.VS.Interface {
  public readonly record struct SettingsOptionDefinition<T>(string Name, bool IsMachineLocal);
}
