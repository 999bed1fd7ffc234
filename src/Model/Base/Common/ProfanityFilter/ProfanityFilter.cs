/*
 * Masks unwanted substrings with a stub character using five keyword tries built by AcTree. Censor
 * lowercases the input and returns it unchanged if any whole-word exception is found. Otherwise it
 * collects matches for whole words, word starts, in-word parts and additional matches, then
 * overwrites each span in a copy of the original text. Words and word starts use a plain trie walk
 * that starts only at word boundaries. Parts and additional matches follow failure links, so they
 * are found anywhere in the text.
 */
namespace Assets.Model.Base.Common.ProfanityFilter
{
	using System.Collections.Generic;
	using System.Text;

	public class ProfanityFilter
	{
		private readonly AcTreeNode _rootWords;
		private readonly AcTreeNode _rootWordStarts;
		private readonly AcTreeNode _rootWordParts;
		private readonly AcTreeNode _rootWordExceptions;
		private readonly AcTreeNode _rootAdditionalMatches;
		
		/// <summary>
		/// A null list leaves its trie null, and that category's finder then returns null and is
		/// skipped. The other lists are matched against lowercased text without ignoreCase.
		/// </summary>
		public ProfanityFilter(
			IEnumerable<string> words, 
			IEnumerable<string> wordStarts, 
			IEnumerable<string> wordParts, 
			IEnumerable<string> wordExceptions, 
			IEnumerable<string> additionalMatches)
		{
			_rootWords = words == null ? null : AcTree.Build(words);
			_rootWordStarts = wordStarts == null ? null : AcTree.Build(wordStarts);
			_rootWordParts = wordParts == null ? null : AcTree.Build(wordParts, ignoreCase: true);
			_rootWordExceptions = wordExceptions == null ? null : AcTree.Build(wordExceptions);
			_rootAdditionalMatches = additionalMatches == null ? null : AcTree.Build(additionalMatches, ignoreCase: true);
		}

		public string Censor(string text, char stubChar = '*', int index = 0)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			// Matches are found in the lowercased copy, but the masking is applied to the original
			// text so its casing is kept.
			var lowerText = text.ToLower();
			// One exception match anywhere disables all censoring for this call.
			var resultExcpetions = FindWordExceptions(lowerText, index);
			if (resultExcpetions != null)
			{
				return text;
			}

			var wordResults = FindWords(lowerText, index);
			var wordStartResults = FindWordStarts(lowerText, index);
			var wordPartResults = FindWordParts(lowerText, index);
			var additionalMatchResults = FindAdditionalMatches(lowerText, index);
			if (wordResults == null && wordStartResults == null && wordPartResults == null && additionalMatchResults == null)
			{
				return text;
			}

			var stringBuilder = new StringBuilder(text);
			HideResults(stringBuilder, wordResults, stubChar);
			HideResults(stringBuilder, wordStartResults, stubChar);
			HideResults(stringBuilder, wordPartResults, stubChar);
			HideResults(stringBuilder, additionalMatchResults, stubChar);
			return stringBuilder.ToString();
		}

		public string CensorAdditionalmatches(string text, char stubChar = '*', int index = 0)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			var lowerText = text.ToLower();
			var result = FindAdditionalMatches(lowerText, index);
			if (result == null)
			{
				return text;
			}

			var stringBuilder = new StringBuilder(text);
			HideResults(stringBuilder, result, stubChar);
			return stringBuilder.ToString();
		}


		/// <summary>
		/// Index is the first masked position and Index2 is one past the last.
		/// </summary>
		private struct Result
		{
			public readonly int Index;
			public readonly int Index2;

			public Result(int index, int length)
			{
				this.Index = index;
				this.Index2 = index + length;
			}
		}

		private List<Result> FindWordExceptions(string text, int index)
		{
			return FindWordsImpl(text, index, _rootWordExceptions, checkEndOfWord: true);
		}

		private List<Result> FindWords(string text, int index)
		{
			return FindWordsImpl(text, index, _rootWords, checkEndOfWord: true);
		}

		private List<Result> FindWordStarts(string text, int index)
		{
			return FindWordsImpl(text, index, _rootWordStarts, checkEndOfWord: false);
		}

		/// <summary>
		/// The walk begins only at index 0 or after a non-letter. On a missing transition it
		/// records the deepest node reached and restarts at root. With checkEndOfWord the match
		/// counts only if that character is a separator. With only "bad" listed, "badly" is skipped
		/// as a word but recorded as a word start.
		/// </summary>
		private static List<Result> FindWordsImpl(string text, int index, AcTreeNode root, bool checkEndOfWord)
		{
			if (root == null)
			{
				return null;
			}

			List<Result> results = null;
			var ptr = root;
			for (; index < text.Length; ++index)
			{
				if (ptr == root)
				{
					if (index == 0 || IsWordSeparator(text[index - 1]))
					{
						ptr = ptr.GetTransition(text[index]) ?? root;
					}
				}
				else
				{
					var p = ptr.GetTransition(text[index]);
					if (p != null)
					{
						ptr = p;
					}
					else
					{
						if (checkEndOfWord)
						{
							if (IsWordSeparator(text[index]))
							{
								AddResult(ref results, ptr, index);
							}
						}
						else
						{
							AddResult(ref results, ptr, index);
						}

						ptr = root;
					}
				}
			}

			// The end of the text counts as a word end, so a walk still in progress is recorded.
			AddResult(ref results, ptr, index);
			return results;
		}

		private List<Result> FindWordParts(string text, int index)
		{
			return FindWordPartsImpl(text, index, _rootWordParts);
		}

		private List<Result> FindAdditionalMatches(string text, int index)
		{
			return FindWordPartsImpl(text, index, _rootAdditionalMatches);
		}

		/// <summary>
		/// Missing transitions follow Failure links until a transition exists or root is reached.
		/// Unlike FindWordsImpl, this returns an empty list rather than null when nothing matches.
		/// </summary>
		private List<Result> FindWordPartsImpl(string text, int index, AcTreeNode root)
		{
			if (root == null)
			{
				return null;
			}

			List<Result> results = new List<Result>();
			var ptr = root;
			for (; index < text.Length; ++index)
			{
				AcTreeNode q = null;
				while (q == null)
				{
					q = ptr.GetTransition(text[index]);
					if (ptr == root)
					{
						break;
					}

					if (q == null)
					{
						ptr = ptr.Failure;
					}
				}

				ptr = q ?? ptr;
				var matchLength = ptr.MaxKeywordLength;
				if (matchLength > 0)
				{
					// The match ends at index, so a length of 3 reported at index 4 of "class"
					// gives Result(2, 3), which masks "ass".
					results.Add(new Result(index - matchLength + 1, matchLength));
				}
			}

			return results;
		}

		private static bool IsWordSeparator(char c)
		{
			return !char.IsLetter(c);
		}

		private static void AddResult(ref List<Result> results, AcTreeNode ptr, int index)
		{
			var keywordLength = ptr.MaxKeywordLength;
			if (keywordLength == 0)
			{
				return;
			}

			if (results == null)
			{
				results = new List<Result>();
			}

			// Here index is one past the match, because the character at index broke the walk.
			// Length 3 at index 3 gives Result(0, 3).
			results.Add(new Result(index - keywordLength, keywordLength));
		}

		private static void HideResults(StringBuilder text, List<Result> results, char stubChar)
		{
			if (results == null)
			{
				return;
			}

			for (int i = 0; i < results.Count; ++i)
			{
				var result = results[i];
				for (int j = result.Index; j < result.Index2; ++j)
				{
					text[j] = stubChar;
				}
			}
		}
	}
}
