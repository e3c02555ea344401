/*
 * Declares the stored timestamps for a declined or postponed rating prompt as typed option
 * definitions. Each definition pairs a fixed storage name with IsMachineLocal false and a nullable
 * DateTime value type.
 */
namespace PriveLix.VS.Interface {
  using System;

  public static class SettingsOptions {
    /// <summary>
    /// The names stay private, so callers reach these settings only through the typed definitions
    /// below.
    /// </summary>
    private const string RatingPromptDeclinedAtName = "PriveLix.RatingPrompt.DeclinedAt";
    private const string RatingPromptPostponedAtName = "PriveLix.RatingPrompt.PostponedAt";

    public static readonly SettingsOptionDefinition<DateTime?> RatingPromptDeclinedAt = new(RatingPromptDeclinedAtName, IsMachineLocal: false);
    public static readonly SettingsOptionDefinition<DateTime?> RatingPromptPostponedAt = new(RatingPromptPostponedAtName, IsMachineLocal: false);
  }
}
