/*
 * String helpers for placeholder substitution, line cleanup and map coordinates written in text as
 * two numbers joined by a colon. Coordinate handling finds matches with one regular expression and
 * parses each into a MapPos. The matches are then wrapped either in the given selection markup or
 * in coords: link markup, and ExtractLinkValue strips the coords: prefix from a link value.
 * TextCoordinatesFinder runs the selection pass on a text once, keeps the marked-up string and the
 * parsed positions, and opens a popup listing those positions on click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Misc
{
	public static class StringUtils
	{
		public enum ExtractLinkValueType
		{
			Coordinates
		}

		/// <summary>
		/// Replaces every %key% occurrence, so "Hi %name%" with key name and value Bob gives "Hi
		/// Bob".
		/// </summary>
		public static string FormatByKey(this string str, string key, string value)
		{
			return str.Replace("%" + key + "%", value);
		}

		/// <summary>
		/// Replaces {i} and {i:anything} placeholders with args[i].ToString(), dropping any format
		/// part, so "{0:N2} of {1}" with 5 and 7 gives "5 of 7". Null input returns the string, or
		/// empty when the string is null.
		/// </summary>
		public static string SafeFormat(string str, params object[] args)
		{
			if (str == null || args == null)
			{
				return str ?? string.Empty;
			}
			string text = str;
			for (int i = 0; i < args.Length; i++)
			{
				text = Regex.Replace(text, "\\{" + i + "[^\\}]*\\}", args[i].ToString());
			}
			return text;
		}

		/// <summary>
		/// Keys are matched literally, without % delimiters, in pair order; null lists or lists of
		/// different lengths leave the string unchanged.
		/// </summary>
		public static string FormatByKey(this string str, IEnumerable<string> keys, IEnumerable<string> values)
		{
			if (keys == null || values == null)
			{
				return str;
			}
			string[] keyArray = keys.ToArray();
			string[] valueArray = values.ToArray();
			if (keyArray.Length != valueArray.Length)
			{
				return str;
			}
			for (int i = 0; i < keyArray.Length; i++)
			{
				str = str.Replace(keyArray[i], valueArray[i]);
			}
			return str;
		}

		public static bool Contains(this string source, string cont, StringComparison compare)
		{
			return source.IndexOf(cont, compare) >= 0;
		}

		/// <summary>
		/// Trims every line when there is more than one, which also removes a trailing \r. It then
		/// keeps at most maxLinesCount lines, where zero or less keeps all, so 12 lines with the
		/// default keep the first 10. Finally, any run of three or more newlines becomes two
		/// Environment.NewLine sequences.
		/// </summary>
		public static string RemoveExtraEmptyLines(string sourceString, int maxLinesCount = 10)
		{
			string text = sourceString;
			string[] lines = text.Split('\n');
			if (lines.Length > 1)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					lines[i] = lines[i].Trim();
				}
			}
			text = string.Join("\n", lines, 0, (maxLinesCount > 0 && lines.Length > maxLinesCount) ? maxLinesCount : lines.Length);
			return Regex.Replace(text, "[\\n]{3,}", Environment.NewLine + Environment.NewLine);
		}

		/// <summary>
		/// Marks every match in the builder, then returns the parsed positions. Matches that fail
		/// to parse stay marked but are not returned.
		/// </summary>
		public static List<MapPos> SearchForCoordsInMessageText(StringBuilder stringBuilder)
		{
			MatchCollection matches = FindMatchesInText(stringBuilder.ToString(), "-?[0-9]+:-?[0-9]+");
			SelectMatchesWithCode(stringBuilder, matches, "[82BDF9][u]", "[-][/u]");
			List<MapPos> list = new List<MapPos>();
			for (int i = 0; i < matches.Count; i++)
			{
				MapPos mapPos = ConvertCoordsTextToMapPos(matches[i].Value);
				if (mapPos != null)
				{
					list.Add(mapPos);
				}
			}
			return list;
		}

		public static MatchCollection FindMatchesInText(string sourceString, string regExpPatternToFind)
		{
			if (string.IsNullOrEmpty(sourceString) || string.IsNullOrEmpty(regExpPatternToFind))
			{
				return null;
			}
			Regex regex = new Regex(regExpPatternToFind);
			return regex.Matches(sourceString);
		}

		/// <summary>
		/// Matches are handled from last to first, so inserting markup never shifts the indexes of
		/// matches still waiting.
		/// </summary>
		public static void SelectMatchesWithCode(StringBuilder stringBuilder, MatchCollection matches, string selectionBeginString, string selectionEndString)
		{
			if (stringBuilder.Length == 0 || matches.Count == 0)
			{
				return;
			}
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				Match match = matches[i];
				SelectTextPart(stringBuilder, match.Index, match.Length, selectionBeginString, selectionEndString);
			}
		}

		/// <summary>
		/// The end markup is inserted first, so indexFrom still points at the match start for the
		/// begin insert.
		/// </summary>
		public static void SelectTextPart(StringBuilder stringBuilder, int indexFrom, int length, string selectionBeginString, string selectionEndString)
		{
			stringBuilder.Insert(indexFrom + length, selectionEndString);
			stringBuilder.Insert(indexFrom, selectionBeginString);
		}

		/// <summary>
		/// Splits on the configured coordinate splitters and needs at least two parts of no more
		/// than five characters each once minus signs are removed, so a part like 123456 is
		/// rejected before parsing. Parts after the second are ignored.
		/// </summary>
		public static MapPos ConvertCoordsTextToMapPos(string sourceText)
		{
			MapPos mapPos = null;
			if (!string.IsNullOrEmpty(sourceText) && Constants.CoordinatesSplitters.Length != 0)
			{
				string[] parts = sourceText.Split(Constants.CoordinatesSplitters);
				if (parts.Length >= 2 && parts[0].Replace("-", string.Empty).Length <= 5 && parts[1].Replace("-", string.Empty).Length <= 5)
				{
					bool isXParsed = int.TryParse(parts[0], out int x);
					bool isYParsed = int.TryParse(parts[1], out int y);
					if (isXParsed && isYParsed)
					{
						mapPos = new MapPos(x, y);
					}
				}
			}
			return mapPos;
		}

		public static MapPos ExtractFirstMapPosition(string sourceString)
		{
			MatchCollection matchCollection = FindMatchesInText(sourceString, "-?[0-9]+:-?[0-9]+");
			if (matchCollection == null || matchCollection.Count == 0)
			{
				return null;
			}
			return ConvertCoordsTextToMapPos(matchCollection[0].Value);
		}

		public static string MakeCoordsLinks(string sourceString)
		{
			if (string.IsNullOrEmpty(sourceString))
			{
				return sourceString;
			}
			MatchCollection matchCollection = FindMatchesInText(sourceString, "-?[0-9]+:-?[0-9]+");
			if (matchCollection.Count == 0)
			{
				return sourceString;
			}
			for (int i = matchCollection.Count - 1; i >= 0; i--)
			{
				Match match = matchCollection[i];
				// Only matches that parse to a position become links, so 12:34 becomes
				// [u][url=coords:12:34]12:34[/url][/u]; overlong numbers stay plain text.
				if (!(ConvertCoordsTextToMapPos(match.Value) == null))
				{
					// Each match is wrapped at its own position, going from the last match back to
					// the first, so the indexes of earlier matches stay valid.
					sourceString = sourceString.Remove(match.Index, match.Length).Insert(match.Index, $"[u][url=coords:{match.Value}]{match.Value}[/url][/u]");
				}
			}
			return sourceString;
		}

		/// <summary>
		/// Returns the text after the prefix for a coordinates link, so coords:12:34 gives 12:34.
		/// It returns null for empty input or any other prefix.
		/// </summary>
		public static string ExtractLinkValue(ExtractLinkValueType type, string sourceString)
		{
			if (string.IsNullOrEmpty(sourceString))
			{
				return null;
			}
			if (type == ExtractLinkValueType.Coordinates)
			{
				if (!sourceString.StartsWith("coords:"))
				{
					return null;
				}
				return sourceString.Substring("coords:".Length);
			}
			return null;
		}
	}
	public class TextCoordinatesFinder
	{
		private List<MapPos> _coords;

		private string _processedText;

		public void TextCoordinates(string textToSearch)
		{
			SetText(textToSearch);
		}

		/// <summary>
		/// Null or empty text leaves the previous positions and processed text as they were.
		/// </summary>
		public void SetText(string textToSearch)
		{
			if (!string.IsNullOrEmpty(textToSearch))
			{
				StringBuilder stringBuilder = new StringBuilder(textToSearch);
				_coords = StringUtils.SearchForCoordsInMessageText(stringBuilder);
				_processedText = stringBuilder.ToString();
			}
		}

		public string GetProcessedString()
		{
			return _processedText;
		}

		/// <summary>
		/// Opens the list popup only when at least one position was found.
		/// </summary>
		public void OnCoordsClick()
		{
			if (_coords != null && _coords.Count != 0)
			{
				AppViewModel.Alerts.Open(PopupType.CoordinatesListPopup, new CoordinatesListPopupContext.State
				{
					MapPositions = _coords
				});
			}
		}
	}
}
