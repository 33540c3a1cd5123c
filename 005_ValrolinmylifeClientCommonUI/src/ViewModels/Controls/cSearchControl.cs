using System;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
  /// <summary>
  /// Maps the search field's situations onto three mutually exclusive visual flags: initialized,
  /// searching, and searching without focus.
  /// </summary>
  public class cSearchControl : cTranslatedViewModelWithInitialization
  {
    #region fields

    /// <summary>
    /// Das durch diese View-Model-Instanz zu steuernde View-Objekt.
    /// </summary>
    private readonly iSearchResultDisplay moSearchResultPage;

    private bool mbFilterIsEmpty;

    /// <summary>
    /// Markiert, ob das Formular seinen initialen Zustand referenziert, noch ohne Suchbegriff.
    /// </summary>
    private bool mbInInitializedState;

    /// <summary>
    /// Markiert, ob das Formular im Suche-Zustand ist.
    /// </summary>
    private bool mbInSearchState;

    private bool mbInSearchStateNoFocus;
    private string mtSearchTerm;
    private string mtSearchTermTextBoxText;

    #endregion

    #region constructors

    public cSearchControl(cLanguageService poLanguage, iSearchResultDisplay poSearcher) : base(poLanguage)
    {
      moSearchResultPage = poSearcher;
      // This runs before the commands exist and before SearchTerm is set, so UpdatePageControls
      // must not rely on either.
      UpdatePageControls();
      ChangeToStateSearchingForMatchCommand = new RelayCommand(SearchForMatchAction);
      DeleteSearchTermCommand = new RelayCommand(DeleteSearchTermAction);

      // Starts with an empty string rather than null, so the term passed to a search is never
      // null.
      SearchTerm = string.Empty;

      UpdateFormControlsVisibility(eSearchControlState.Initialized);
    }

    #endregion

    #region events

    public event EventHandler FocusOnSearchFieldNeededEvent;

    #endregion

    #region commands

    public RelayCommand ChangeToStateSearchingForMatchCommand { get; private set; }

    public RelayCommand DeleteSearchTermCommand { get; private set; }

    #endregion

    #region properties

    public bool FilterIsEmpty
    {
      get { return mbFilterIsEmpty; }
      set
      {
        // UpdateFormControlsVisibility runs even when the value is unchanged. Every text edit
        // therefore forces the search state and clears the initialized and no-focus flags.
        Set(() => FilterIsEmpty, ref mbFilterIsEmpty, value);
        if (value == true)
        {
          UpdateFormControlsVisibility(eSearchControlState.FilterEmpty);
        }
        else
        {
          UpdateFormControlsVisibility(eSearchControlState.FilterNotEmpty);
        }
      }
    }

    public bool InInitializedState
    {
      get { return mbInInitializedState; }
      set { Set(() => InInitializedState, ref mbInInitializedState, value); }
    }

    public bool InSearchState
    {
      get { return mbInSearchState; }
      set { Set(() => InSearchState, ref mbInSearchState, value); }
    }

    public bool InSearchStateNoFocus
    {
      get { return mbInSearchStateNoFocus; }
      set { Set(() => InSearchStateNoFocus, ref mbInSearchStateNoFocus, value); }
    }

    public string SearchTerm
    {
      get { return mtSearchTerm; }
      set
      {
        // The comparison ignores case under the invariant culture. null compares as less than any
        // string, so a change from null to empty counts as a change.
        var bSearchTermChanged = String.Compare(mtSearchTerm, value, StringComparison.InvariantCultureIgnoreCase) != 0;
        Set(() => SearchTerm, ref mtSearchTerm, value);
      }
    }

    public string SearchTermTextBoxText
    {
      get { return mtSearchTermTextBoxText; }
      set
      {
        // FilterIsEmpty is updated before the text itself is stored. Handlers of its state change
        // therefore still see the old SearchTermTextBoxText.
        FilterIsEmpty = string.IsNullOrEmpty(value);
        Set(() => SearchTermTextBoxText, ref mtSearchTermTextBoxText, value);
      }
    }

    #endregion

    #region helper methods

    private void ExecuteSearchFor(string ptSearchTerm)
    {
      moSearchResultPage.StartSearchForSearchTerm(ptSearchTerm);
    }

    /// <summary>
    /// Diese Methode behandelt das Ereignis, dass das Textbox-Steuerelement, das der Anwender zur Eingabe des Suchbegriffs verwendet, den Eingabefocus verliert.
    /// </summary>
    public void ProcessSearchFieldLostFocus()
    {
      if (string.IsNullOrEmpty(SearchTermTextBoxText))
      {
        UpdateFormControlsVisibility(eSearchControlState.Initialized);
      }
      else
      {
        UpdateFormControlsVisibility(eSearchControlState.InSearchStateNoFocus);
      }
    }

    #endregion

    #region event handlers

    protected override void OnLanguageChanged(object sender, EventArgs e)
    {
      UpdatePageControls();
    }

    private void DeleteSearchTermAction()
    {
      SearchTermTextBoxText = string.Empty;
      // The term is cleared before searching, but with an empty filter SearchForMatchAction only
      // switches to the empty state and does not start a search.
      SearchTerm = SearchTermTextBoxText;
      SearchForMatchAction();
    }

    /// <summary>
    /// Diese Methode registriert extern, dass der Anwender der Forderung nicht routinenmäßig nachkommt, dass nach dem Wechsel des Eingabefokus in einen anderen View-Steuerelement 
    /// bzw. nach der Änderung des Eingabewertes wieder der Fokus im Suche-Feld angeordnet sein soll. Diese Methode löst das Ereignis FocusOnSearchFieldNeededEvent aus. 
    /// Dieses Ereignis wird vom View behandelt.
    /// </summary>
    private void OnFocusOnPatientSearchFieldNeeded()
    {
      if (FocusOnSearchFieldNeededEvent != null)
        FocusOnSearchFieldNeededEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Diese Methode registriert, dass ein Suchbegriff angelegt wurde, nach dem nun gesucht werden soll.
    /// </summary>
    public void SearchForMatchAction()
    {
      // The check uses FilterIsEmpty, taken from the text box, while the search uses SearchTerm.
      // Those two can differ if SearchTerm was not updated from the text.
      if (FilterIsEmpty)
      {
        UpdateFormControlsVisibility(eSearchControlState.FilterEmpty);
      }
      else
      {
        UpdateFormControlsVisibility(eSearchControlState.FilterNotEmpty);
        ExecuteSearchFor(SearchTerm);
      }
      // Focus is requested on both branches, so after any search command the view moves focus back
      // to the search field.
      OnFocusOnPatientSearchFieldNeeded();
    }

    /// <summary>
    /// Diese Methode aktualisiert die Anzeigenformatierung der Formularsteuerelemente entsprechend dem anspruchsgemäßen Zustand, der mit dem Parameterwert übergebenen wird.
    /// </summary>
    /// <param name="peState">Anspruchsgemäßer Zustand</param>
    private void UpdateFormControlsVisibility(eSearchControlState peState)
    {
      switch (peState)
      {
        case eSearchControlState.Initialized:
          InInitializedState = true;
          InSearchState = false;
          InSearchStateNoFocus = false;
          break;
        case eSearchControlState.FilterEmpty:
          InInitializedState = false;
          InSearchState = true;
          InSearchStateNoFocus = false;
          break;
        // FilterNotEmpty sets the same flags as FilterEmpty. The difference is only whether
        // SearchForMatchAction starts a search.
        case eSearchControlState.FilterNotEmpty:
          InInitializedState = false;
          InSearchState = true;
          InSearchStateNoFocus = false;
          break;
        case eSearchControlState.InSearchStateNoFocus:
          InInitializedState = false;
          InSearchState = false;
          InSearchStateNoFocus = true;
          break;
        default:
          // Only reachable with a cast value outside the four defined states.
          throw new ArgumentOutOfRangeException("peState", peState, null);
      }
    }

    private void UpdatePageControls()
    {
    }

    #endregion

    private enum eSearchControlState
    {
      Initialized = 0,
      FilterEmpty = 1,
      FilterNotEmpty = 2,
      InSearchStateNoFocus = 3
    }
  }
}
