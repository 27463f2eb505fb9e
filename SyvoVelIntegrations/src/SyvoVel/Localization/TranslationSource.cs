using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;

namespace SyvoVel.Localization
{
	/// <summary>
	/// Searching for keys in Strings.resx.
	/// Dynamically switches the language WITHOUT restarting the application.
	/// </summary>
	public class TranslationSource : INotifyPropertyChanged
	{
		public const string LANGUAGE_EN = "en";
		public const string LANGUAGE_RU = "ru";
		public const string LANGUAGE_UA = "ua";
		public const string LANGUAGE_AZ = "az";
		public const string LANGUAGE_AM = "am";
		public const string LANGUAGE_KZ = "kz";
		public const string LANGUAGE_KG = "kg";
		public const string LANGUAGE_TR = "tr";

		/// <summary>
		/// Keys are the app's own language codes, values are culture names; they differ for ua, am,
		/// kz and kg (e.g. "ua" loads the "uk" resources).
		/// </summary>
		private static readonly IReadOnlyDictionary<string, string> CultureByLanguage =
			new Dictionary<string, string>
			{
				{ LANGUAGE_EN, "en" },
				{ LANGUAGE_RU, "ru" },
				{ LANGUAGE_UA, "uk" },
				{ LANGUAGE_AZ, "az" },
				{ LANGUAGE_AM, "hy" },
				{ LANGUAGE_KZ, "kk" },
				{ LANGUAGE_KG, "ky" },
				{ LANGUAGE_TR, "tr" }
			};

		/// <summary> Languages available in settings (code, native name). </summary>
		public static readonly IReadOnlyList<KeyValuePair<string, string>> SupportedLanguages =
			new[]
			{
				new KeyValuePair<string, string>(LANGUAGE_EN, "English"),
				new KeyValuePair<string, string>(LANGUAGE_RU, "Русский"),
				new KeyValuePair<string, string>(LANGUAGE_UA, "Українська"),
				new KeyValuePair<string, string>(LANGUAGE_AZ, "Azərbaycan"),
				new KeyValuePair<string, string>(LANGUAGE_AM, "Հայերեն"),
				new KeyValuePair<string, string>(LANGUAGE_KZ, "Қазақ"),
				new KeyValuePair<string, string>(LANGUAGE_KG, "Кыргызча"),
				new KeyValuePair<string, string>(LANGUAGE_TR, "Türkçe")
			};

		public static TranslationSource Instance { get; } = new TranslationSource();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary> Raised by <see cref="SetLanguage"/> when the language actually changes. </summary>
		public event EventHandler LanguageChanged;

		public string CurrentLanguage { get; private set; } = LANGUAGE_EN;

		private TranslationSource()
		{
		}

		/// <summary>
		/// A key missing from the resources shows as "[key]" instead of an empty text, so a missing
		/// translation is visible on screen.
		/// </summary>
		public string this[string key] =>
			Strings.ResourceManager.GetString(key, Strings.Culture) ?? $"[{key}]";

		public static bool IsSupported(string language)
		{
			return language != null && CultureByLanguage.ContainsKey(language);
		}

		public void SetLanguage(string language)
		{
			// Null or unknown codes fall back to English rather than throwing.
			if (!IsSupported(language))
			{
				language = LANGUAGE_EN;
			}

			CultureInfo culture = CultureInfo.GetCultureInfo(CultureByLanguage[language]);
			CurrentLanguage = language;

			// CurrentLanguage is stored before this check, so a different code that maps to the
			// same culture still updates it without raising any event.
			if (culture.Equals(Strings.Culture))
			{
				return;
			}

			Strings.Culture = culture;
			// Both the default for new threads and the current thread are set; setting only one
			// leaves other threads formatting in the old culture.
			CultureInfo.DefaultThreadCurrentUICulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLanguage)));
			// "Item[]" is the indexer's property name; raising it makes every {loc:Tr} binding
			// re-read its key, so all bound texts switch at once.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
			LanguageChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Re-applies the texts of a window on language change;
		/// the subscription is removed when closing the window - no memory leaks.
		/// </summary>
		public void Attach(Window window, Action applyTexts)
		{
			// The handler is kept in a variable so the same delegate instance can be unsubscribed
			// when the window closes.
			EventHandler handler = (s, e) => applyTexts();
			LanguageChanged += handler;
			window.Closed += (s, e) => LanguageChanged -= handler;
		}

		/// <summary>
		/// Re-fills ItemsSource, keeping SelectedIndex - otherwise removing an item
		/// makes WPF look for a new SelectedItem and clear the selection.
		/// </summary>
		public static void ReplaceItems(Selector selector, IEnumerable items)
		{
			int selected = selector.SelectedIndex;
			selector.ItemsSource = items;
			selector.SelectedIndex = selected;
		}
	}

	/// <summary>
	/// Markup extension for binding texts in XAML:
	///   Content="{loc:Tr Common_Save}"        - one-way
	///   Text="{loc:Tr Main_KktTitle, StringFormat=КТТ: {0}}"
	/// </summary>
	[MarkupExtensionReturnType(typeof(object))]
	public class TrExtension : System.Windows.Markup.MarkupExtension
	{
		public TrExtension()
		{
		}

		public TrExtension(string key)
		{
			Key = key;
		}

		[ConstructorArgument("key")]
		public string Key { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// The binding path uses the indexer with Key, and the source is the singleton, so it
			// follows its PropertyChanged.
			Binding binding = new Binding($"[{Key}]")
			{
				Source = TranslationSource.Instance,
				Mode = BindingMode.OneWay
			};

			return binding.ProvideValue(serviceProvider);
		}
	}
}
