/*
 * View model of a popup that shows an event's user comment or its device information and can
 * switch from reading to editing the comment. Text is a local working copy. Edits stay in the
 * popup until Save writes them into the event's UserComment and raises SaveEventEvent. Cancel only
 * raises CancelEvent and leaves the event untouched.
 */
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities.Event;
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.Entities.Validators;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
  public class cChronologicalViewPopup : ViewModelBase
  {

    private cEventPresenter moEvent;
    private string mtWindowTitle;
    private ePopupMode moCurrentMode;
    private string mtText;
    private RelayCommand moCancelCommand;
    private RelayCommand moSaveCommand;
    private RelayCommand moChangetoEditModeCommand;


    public cChronologicalViewPopup(string ptTitle, ePopupMode peMode, cEventPresenter poEvent)
    {
      WindowTitle = ptTitle;
      CurrentMode = peMode;
      moEvent = poEvent;

      // Both reading and editing modes start from the comment; only InformationFromDevice mode
      // shows the device text, taken from the presenter's formatted property.
      if (peMode != ePopupMode.InformationFromDevice)
      {
        Text = moEvent.UserComment;
      }
      else
      {
        Text = moEvent.InformationFromDevice;
      }
    }

    public string WindowTitle
    {
      get
      {
        return mtWindowTitle;
      }
      set
      {
        mtWindowTitle = value;
        RaisePropertyChanged(nameof(WindowTitle));
      }
    }

    public ePopupMode CurrentMode
    {
      get
      {
        return moCurrentMode;
      }
      set
      {
        moCurrentMode = value;
        RaisePropertyChanged(nameof(CurrentMode));
      }
    }

    public string Text
    {
      get
      {
        return mtText;
      }
      set
      {
        mtText = value;
        RaisePropertyChanged(nameof(Text));
      }
    }

    public event EventHandler CancelEvent;
    public event EventHandler<cEvent> SaveEventEvent;
    public ICommand CancelCommand
    {
      get
      {
        // Each command is created on first access, and the same instance is returned afterwards.
        if (moCancelCommand == null)
        {
          moCancelCommand = new RelayCommand(Cancel);
        }

        return moCancelCommand;
      }
    }

    public ICommand Savecommand
    {
      get
      {
        if (moSaveCommand == null)
        {
          moSaveCommand = new RelayCommand(Save);
        }

        return moSaveCommand;
      }
    }

    public ICommand ChangeToEditModeCommand
    {
      get
      {
        if (moChangetoEditModeCommand == null)
        {
          moChangetoEditModeCommand = new RelayCommand(ChangeToEditMode);
        }

        return moChangetoEditModeCommand;
      }
    }

    #region Methods

    private void ChangeToEditMode()
    {
      // Raises the CurrentMode change notification and keeps the current Text as it is.
      CurrentMode = ePopupMode.NoteEditing;
    }

    public int MaxNoteLength
    {
      get
      {
        // Device information mode allows 4000 characters; both note modes use the event
        // validator's note limit.
        if (CurrentMode == ePopupMode.InformationFromDevice)
          return 4000;
        else
          return cEventValidator.MaxNoteLength;
      }
    }

    private void Save()
    {
      // The event is updated before the handlers run, so they receive it already carrying the new
      // comment.
      moEvent.Event.UserComment = Text;
      SaveEventEvent?.Invoke(this, moEvent.Event);
    }

    private void Cancel()
    {
      CancelEvent?.Invoke(this, EventArgs.Empty);
    }


    #endregion

    public enum ePopupMode
    {
      NoteReading,
      NoteEditing,
      InformationFromDevice
    }
  }
}
