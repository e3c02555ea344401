/*
 * Reads and writes the product's typed settings and reports changes to the two rating-prompt
 * timestamps. ConnectEvents and DisconnectEvents bracket the time those events can fire.
 */
using System;
using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
    /// <summary>
    /// The product's settings in the IDE's settings store.
    /// </summary>
    public interface ISettingsStorage
    {
        event Action RatingPromptDeclinedAtChanged;
        event Action RatingPromptPostponedAtChanged;
        void ConnectEvents();
        void DisconnectEvents();
        /// <summary>
        /// When the caller gives no defaultValue, the fallback is default(T).
        /// </summary>
        T GetValueOrDefault<T>(SettingsOptionDefinition<T> option, T defaultValue = default(T));
        Task SetValueAsync<T>(SettingsOptionDefinition<T> option, T value);
    }
}
