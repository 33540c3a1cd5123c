/*
 * A TextBlock that shows the SearchResult text with every case-insensitive occurrence of
 * SearchTerm rendered as a bold run. A change to SearchResult always rebuilds the inlines using
 * the current term. A change to SearchTerm rebuilds them only while Text is blank and SearchResult
 * is not. Both paths go through SetSearchResult, which clears and refills Inlines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    public class MylifeTextBlock : TextBlock
    {
        #region Dependency Properties

        public static readonly DependencyProperty SearchTermProperty = DependencyProperty.Register("SearchTerm", typeof(string), typeof(MylifeTextBlock),
                                                                                                    new PropertyMetadata(string.Empty, OnSearchTermChanged));

        public string SearchTerm
        {
            get { return (string)GetValue(SearchTermProperty); }
            set { SetValue(SearchTermProperty, value); }
        }

        private static void OnSearchTermChanged(DependencyObject poTextBlock, DependencyPropertyChangedEventArgs poSearchTerm)
        {
            // The callback is registered only on MylifeTextBlock, so this cast yields the owning
            // control.
            var oMyLifeTextBlock = poTextBlock as MylifeTextBlock;

            if ((string.IsNullOrWhiteSpace(oMyLifeTextBlock.Text) == true) &&
                (string.IsNullOrWhiteSpace(oMyLifeTextBlock.SearchResult) == false))
            {
                SetSearchResult(oMyLifeTextBlock, oMyLifeTextBlock.SearchResult, poSearchTerm.NewValue as string);
            }
        }

        public static readonly DependencyProperty SearchResultProperty = DependencyProperty.Register("SearchResult", typeof(string), typeof(MylifeTextBlock),
                                                                                                      new PropertyMetadata(string.Empty, OnSearchResultChanged));

        public string SearchResult
        {
            get { return (string)GetValue(SearchResultProperty); }
            set { SetValue(SearchResultProperty, value); }
        }

        private static void OnSearchResultChanged(DependencyObject poTextBlock, DependencyPropertyChangedEventArgs poSearchResult)
        {
            // SetSearchResult only needs the base TextBlock, so the sender is passed on as that
            // type.
            TextBlock oTextBlock = poTextBlock as TextBlock;
            string oNewValue = poSearchResult.NewValue as string;
            string oSearchTerm = poTextBlock.GetValue(MylifeTextBlock.SearchTermProperty) as string;

            SetSearchResult(oTextBlock, oNewValue, oSearchTerm);
        }

        /// <summary>
        /// Walks the text with nIndex, appending plain gaps and bold matches. For example, text
        /// "abcab" with term "ab" produces bold "ab" at 0, plain "c" (nPos 3, length 1), then bold
        /// "ab" at 3, which ends the loop at index 5. A null text with a non-blank term leaves the
        /// block empty.
        /// </summary>
        private static void SetSearchResult(TextBlock poTextBlock, string ptBoundTextString, string ptSearchTerm)
        {
            /// is always clean up
            poTextBlock.Inlines.Clear();

            /// apply to boundSting if searchterm is empty or null
            if (string.IsNullOrWhiteSpace(ptSearchTerm))
            {
                // A blank term shows the text unchanged. Assigning Text replaces the inline
                // content that was just cleared.
                poTextBlock.Text = ptBoundTextString;
            }
            else
            {
                int nPos = 0;
                int nIndex = 0;

                while (ptBoundTextString != null && nIndex < ptBoundTextString.Length)
                {
                    // Both sides are lower-cased, so matching ignores case, while the substrings
                    // taken below keep the original casing.
                    nPos = ptBoundTextString.ToLower().IndexOf(ptSearchTerm.ToLower(), nIndex);

                    if (nPos == -1)
                    {
                        // Pattern not found.
                        if (nIndex < ptBoundTextString.Length)
                        {
                            // No further match was found, so the remaining tail is added as plain
                            // text. nIndex is pushed past the end, which stops the loop.
                            poTextBlock.Inlines.Add(ptBoundTextString.Substring(nIndex, ptBoundTextString.Length - nIndex));
                            nIndex += ptBoundTextString.Length;
                        }
                    }
                    else
                    {
                        // Pattern found.
                        int nLength = nPos - nIndex;
                        // A gap of zero means the match starts exactly at nIndex, so this step
                        // consumes the match itself.
                        if (nLength == 0)
                        {
                            nLength = ptSearchTerm.Length;
                        }

                        string s = ptBoundTextString.Substring(nIndex, nLength);
                        // Tells the match piece apart from a non-matching gap taken from before
                        // the next match.
                        if (s.ToLower().Equals(ptSearchTerm.ToLower()))
                        {
                            poTextBlock.Inlines.Add(new Run()
                            {
                                Text = s,
                                FontWeight = FontWeights.Bold
                            });
                        }
                        else
                        {
                            poTextBlock.Inlines.Add(s);
                        }

                        //Advance the index.
                        nIndex += nLength;
                    }
                }
            }
        }

        #endregion
    }
}
