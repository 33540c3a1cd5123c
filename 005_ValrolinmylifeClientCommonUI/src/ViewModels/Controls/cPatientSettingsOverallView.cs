/*
 * Summarises one patient's settings and offers three edit commands, each of which passes a fixed
 * ePatientSettingsViews value to a navigation callback supplied by the owner. In this document the
 * owner is cPatientSettingsPatientSelected, whose callback runs its SetView, so an edit command
 * makes the host swap its current view. Data holds the cPatientViewControl that the summary
 * displays. Each command is created on its first read and then reused.
 */
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System;
using System.Windows.Input;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientSettingsOverallView : cViewModelBase
    {
        /// <summary>
        /// Set only by the parameterised constructor. After the parameterless constructor it stays
        /// null, and the Go...View methods then do nothing because they invoke it with ?.
        /// </summary>
        private Action<ePatientSettingsViews> moGoToPatientSettingView = null;

        private cPatientViewControl moData = null;
        /// <summary>
        /// Every assignment raises PropertyChanged, even when the same instance is assigned again,
        /// because the setter does not compare values.
        /// </summary>
        public cPatientViewControl Data
        {
            get { return moData; }
            set
            {
                moData = value;
                this.RaisePropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// Leaves Data and the navigation callback null, so the edit commands bind but have no
        /// effect.
        /// </summary>
        public cPatientSettingsOverallView() : base()
        {
        }

        public cPatientSettingsOverallView(cLanguageService poLanguageService, cPatientViewControl poData,
                                Action<ePatientSettingsViews> poGoToPatientSettingView) : base(poLanguageService)
        {
            Data = poData;
            moGoToPatientSettingView = poGoToPatientSettingView;
        }

        private ICommand moEditPatientCommand;
        public ICommand EditPatientCommand
        {
            get
            {
                // Lazy creation means every read of the property returns the same RelayCommand, so
                // bindings never see the instance change.
                if (moEditPatientCommand == null)
                {
                    moEditPatientCommand = new RelayCommand(GoToPatientView);
                }

                return moEditPatientCommand;
            }
        }

        private ICommand moEditTherapyCommand;
        public ICommand EditTherapyCommand
        {
            get
            {
                if (moEditTherapyCommand == null)
                {
                    moEditTherapyCommand = new RelayCommand(GoToTherapyView);
                }

                return moEditTherapyCommand;
            }
        }

        private ICommand moEditBloodGlucoseCommand;
        public ICommand EditBloodGlucoseCommand
        {
            get
            {
                if (moEditBloodGlucoseCommand == null)
                {
                    moEditBloodGlucoseCommand = new RelayCommand(GoToBloodGlucoseView);
                }

                return moEditBloodGlucoseCommand;
            }
        }

        /// <summary>
        /// Each of the three handlers sends one fixed target. This one asks for EditPatientData,
        /// which the host turns into a patient edit form.
        /// </summary>
        private void GoToPatientView()
        {
            moGoToPatientSettingView?.Invoke(ePatientSettingsViews.EditPatientData);
        }

        private void GoToTherapyView()
        {
            moGoToPatientSettingView?.Invoke(ePatientSettingsViews.EditPatientTherapy);
        }

        private void GoToBloodGlucoseView()
        {
            moGoToPatientSettingView?.Invoke(ePatientSettingsViews.EditBloodGlucoseSettings);
        }
    }
}
