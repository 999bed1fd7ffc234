using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.ProfanityFilter;

namespace Assets.Model.Base.Common.ProfanityFilter
{
	public static class ProfanityManager
	{
		/// <summary>
		/// инициализация фильтра
		/// </summary>
		private static readonly ProfanityFilter Filter = ProfanityFilterFactory.Build();

		//маты из сокращений
		private static readonly HashSet<string> ForbiddenAllianceShortNames = new HashSet<string> { "eb", "as", "@s", "xui", "xu1", "xuy", "hui", "hu1", "huy", "hyi", "hu1", "hu9", "xu9", "hy9", "xy9", "xyi", "xu1", "hu1", "xy1", "hy1", "bla", "bl@", "b1a", "b1@", "eba", "eb@", "fuc", "ass", "@ss", "sex", "$ex", "dic", "dik", "d1c", "d1k", "pus", "wtf", "kut", "ruk", "bum", "cum", "fag", "gay", "gey", "g@y", "jap", "j@p", "wop", "w0p", "loh", "l0h", "l0x", "lox", "bl9", "b19", "jop", "j0p", "yeb", "a$$", "@$$" };

		/// <summary>
		/// заменяет в тексте все найденные заматеренные слова на указанный символ
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string Censor(string text)
		{
			// Every match is replaced with '*'; Check compares against this same call, so both
			// must use the same mask character.
			return Filter.Censor(text, '*');
		}

		/// <summary>
		/// Заменяет все слова, которые дополнительно подходят нашей структуре поиска в тексте.
		/// Данный метод заменяет все слова в тексте, поэтому его использовать только, если в предыдущие слова не найдены, в противном случае получится двойная замена.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string CensorAdditionalMatches(string text)
		{
			// Rescans the whole text, so it should run only when Censor changed nothing; running
			// it after Censor would mask the text a second time.
			return Filter.CensorAdditionalmatches(text, '*');
		}

		/// <summary>
		/// возвращает true, если в тексте не нашлось матерных слов
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool Check(string text)
		{
			// A text counts as clean only if censoring leaves it unchanged, so a single replaced
			// character fails the check.
			return Filter.Censor(text, '*') == text;
		}

		/// <summary>
		/// Filled on first use and reused afterwards, so All does not get a newly allocated
		/// delegate on each call.
		/// </summary>
		private static System.Func<char, bool> printableAsciiPredicate;
		
		/// <summary>
		/// проверяет слово на допустимые значения имени игрока
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool CheckUserName(string text)
		{
			// A player name must be 1 to 16 characters, must not start with a space, and must
			// contain no '#' or '№'. For example "Bob#1" is rejected before the word check runs.
			// The cheap checks come first, so Check never receives null.
			return !string.IsNullOrEmpty(text) &&
				   1 <= text.Length && text.Length <= 16 &&
				   text[0] != ' ' && text.IndexOfAny(new[] { '#', '№' }) == -1 &&
				   Check(text);
		}

		/// <summary>
		/// проверяет слово на допустимые значения имени альянса
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool CheckAllianceName(string text)
		{
			// An alliance name must be 3 to 20 characters. Because the length is at least 3,
			// text[0] can always be read. Names starting with a space are rejected, but unlike
			// player names, '#' is allowed.
			return text != null &&
				3 <= text.Length && text.Length <= 20 &&
				text[0] != ' ' && Check(text);
		}

		/// <summary>
		/// проверяет слово на допустимые значения короткого имени альянса
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool CheckAllianceShortName(string text)
		{
			// && binds tighter than ||, so this returns false for null or for any length other
			// than 2 or 3. For example "ab" and "abc" pass this step, while "a" and "abcd" do not.
			if (text == null || text.Length != 2 && text.Length != 3)
			{
				return false;
			}
			// This is the lazy fill of the cached delegate; the filter word lists are not
			// consulted for short names.
			if (printableAsciiPredicate == null)
			{
				printableAsciiPredicate = IsPrintableAscii;
			}
			// Every character must be printable ASCII, so spaces and Cyrillic letters fail. The
			// text is lowercased before the set lookup, so "XUI" matches "xui"; set entries must
			// therefore stay lowercase or they can never match.
			return text.All(printableAsciiPredicate) && !ForbiddenAllianceShortNames.Contains(text.ToLower());
		}
		
		/// <summary>
		/// Covers codes 0x21 to 0x7E: '!' through '~'. The space (0x20) and control characters fall
		/// outside this range.
		/// </summary>
		private static bool IsPrintableAscii(char c)
		{
			return '!' <= c && c <= '~';
		}
	}
}
