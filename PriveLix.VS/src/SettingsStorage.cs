/*
 * Reads and writes settings through the shell's settings persistence manager, keyed by each option
 * definition's name. It also turns change notifications for the two rating prompt settings into
 * plain events raised on the main thread, delivered only between ConnectEvents and
 * DisconnectEvents.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Internal.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
	public class SettingsStorage : ISettingsStorage
	{
		private readonly IThreadHelper threadHelper;
		private readonly ISettingsManager settingsManager;
		private readonly ISettingsSubset ratingPromptDeclinedAtSetting;
		private readonly ISettingsSubset ratingPromptPostponedAtSetting;
		private bool connectedToEvents;

		public event Action RatingPromptDeclinedAtChanged;
		public event Action RatingPromptPostponedAtChanged;

		public SettingsStorage(IServiceProvider serviceProvider, IThreadHelper threadHelper)
		{
			this.threadHelper = threadHelper;
			this.settingsManager = serviceProvider.GetService<SVsSettingsPersistenceManager, ISettingsManager>();

			this.ratingPromptDeclinedAtSetting = settingsManager.GetSubset(SettingsOptions.RatingPromptDeclinedAt.Name);
			this.ratingPromptPostponedAtSetting = settingsManager.GetSubset(SettingsOptions.RatingPromptPostponedAt.Name);
			this.connectedToEvents = false;
		}

		public void ConnectEvents()
		{
			// The flag makes repeated calls harmless: each handler is attached at most once, and
			// DisconnectEvents removes handlers only if they were attached.
			if (!this.connectedToEvents)
			{
				this.ratingPromptDeclinedAtSetting.SettingChangedAsync += OnRatingPromptDeclinedAtChangedAsync;
				this.ratingPromptPostponedAtSetting.SettingChangedAsync += OnRatingPromptPostponedAtChangedAsync;
				this.connectedToEvents = true;
			}
		}

		public void DisconnectEvents()
		{
			if (this.connectedToEvents)
			{
				this.ratingPromptDeclinedAtSetting.SettingChangedAsync -= OnRatingPromptDeclinedAtChangedAsync;
				this.ratingPromptPostponedAtSetting.SettingChangedAsync -= OnRatingPromptPostponedAtChangedAsync;
				this.connectedToEvents = false;
			}
		}

		public T GetValueOrDefault<T>(SettingsOptionDefinition<T> option, T defaultValue = default(T))
		{
			// Falls back to defaultValue, which is default(T) when omitted, if no stored value is
			// found under the option's name.
			return settingsManager.GetValueOrDefault(option.Name, defaultValue);
		}

		public async Task SetValueAsync<T>(SettingsOptionDefinition<T> option, T value)
		{
			// The definition's IsMachineLocal is passed along, so each option decides whether its
			// value stays on this machine.
			await settingsManager.SetValueAsync(option.Name, value, option.IsMachineLocal);
		}

		private async Task OnRatingPromptDeclinedAtChangedAsync(object sender, PropertyChangedEventArgs args)
		{
			// Subscribers always run on the main thread, whatever thread raised the settings
			// change.
			await threadHelper.JTF.SwitchToMainThreadAsync();
			this.RatingPromptDeclinedAtChanged?.Invoke();
		}

		private async Task OnRatingPromptPostponedAtChangedAsync(object sender, PropertyChangedEventArgs args)
		{
			await threadHelper.JTF.SwitchToMainThreadAsync();
			this.RatingPromptPostponedAtChanged?.Invoke();
		}
	}
}
