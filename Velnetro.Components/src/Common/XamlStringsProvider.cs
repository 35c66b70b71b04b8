/*
 * Serves localized strings out of one XAML ResourceDictionary loaded from an absolute pack URI.
 * Child shares that dictionary under a type-name prefix, so Get looks up "Prefix.Key" and the
 * root, with no prefix, looks up the bare key. The key defaults to the calling member's name, and
 * Format puts arg into the found string's {0}.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Velnetro.Common.Services.Localization;

namespace Velnetro.Components.Common
{
	/// <summary>
	/// Reads strings from a XAML ResourceDictionary; the child for type X reads the keys "X.Name".
	/// </summary>
	public class XamlStringsProvider : IStringsProvider
	{
		private readonly ResourceDictionary _dictionary;
		private readonly string _prefix;

		public XamlStringsProvider(string packUri)
			: this(new ResourceDictionary { Source = new Uri(packUri, UriKind.Absolute) }, null)
		{
		}

		private XamlStringsProvider(ResourceDictionary dictionary, string prefix)
		{
			_dictionary = dictionary;
			_prefix = prefix;
		}

		public IStringsProvider Child(Type type)
		{
			return new XamlStringsProvider(_dictionary, type.Name);
		}

		public string Get([CallerMemberName] string key = null)
		{
			return (string)_dictionary[_prefix == null ? key : $"{_prefix}.{key}"];
		}

		public string Format(object arg, [CallerMemberName] string key = null)
		{
			return string.Format(Get(key), arg);
		}
	}
}
