using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// The view model for <see cref="State"/> model type.
    /// </summary>
    public class StateViewModel : NodeViewModel, IStateViewModel, IHelpContent
    {
        /// <summary>
        /// Data template key name.
        /// </summary>
        public const string DataTemplateKey = "NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.State";

        /// <summary>
        /// Strongly typed <see cref="State"/> accessor.
        /// </summary>
        public new State Model
        {
            // This cast throws if the node is not a State; the State property below yields null
            // instead.
            get { return (State) base.Model; }
        }

        /// <summary>
        /// Gets the <see cref="IState"/> object.
        /// </summary>
        public IState StateModel
        {
            get { return (IState)base.Model; }
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="StateViewModel"/> object.
        /// </summary>
        /// <param name="node">Required <see cref="State"/> item.</param>
        public StateViewModel(Node node) : base(node)
        {
            // A missing name is filled in at construction, so a new state always shows a label.
            if (string.IsNullOrEmpty(State.Name))
            {
                if (State.IsInitial)
                {
                    // The name is set outside any transaction opened by this class.
                    State.Name = LocalizedStrings.StateViewModel_InitialState;
                }
                else
                {
                    State.Name = LocalizedStrings.StateViewModel_State;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the node can be resized.
        /// </summary>
        public override bool Resizable
        {
            get { return true; }
        }

        /// <summary>
        /// Creates a view.
        /// </summary>
        /// <param name="parent">A parent <see cref="PlatformVisual"/> element.</param>
        /// <returns>A view for the <see cref="StateViewModel"/> object.</returns>
        protected override PlatformVisual CreateVisualControl(PlatformVisual parent)
        {
            DataTemplate t = TryFindResource(DataTemplateKey) as DataTemplate;
            PlatformVisual view;
            if (t != null)
            {
                view = (PlatformVisual) t.LoadContent();
            }
            else
            {
                view = new StateControl();
            }

            return view;
        }

        /// <summary>
        /// Notifies of the model property value change.
        /// </summary>
        /// <param name="modelElement">The element in the model that is the kind of <see cref="State"/>.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="transactionItem">An active transaction item.</param>
        public override void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            // IsInitial changes only the image, so it needs a redraw and not a property
            // notification.
            if (propertyName.Equals("IsInitial"))
            {
                InvalidateRender();
            }
            else if (propertyName.Equals("SignalValues"))
            {
                NotifyPropertyChanged("SignalValues");
            }
            else if (propertyName.Equals("Name"))
            {
                // The model property Name is exposed to bindings as StateName, so the notification
                // uses that name.
                NotifyPropertyChanged("StateName");
            }

            base.ModelPropertyChanged(modelElement, propertyName, transactionItem);
        }

        /// <summary>
        /// Called when the context menu is about to be opened.
        /// </summary>
        /// <param name="args">Event data for the event.</param>
        protected override void OnCreateContextMenu(CreateContextMenuRoutedEventArgs args)
        {
            // Only non-initial states offer the command, since converting an initial state to
            // initial does nothing.
            if (!State.IsInitial)
            {
                args.Add(StateCommands.ChangeToInitialCommand);
            }

            base.OnCreateContextMenu(args);
        }

        /// <summary>
        /// Binds the view model to its primary view.
        /// </summary>
        /// <param name="view">The <see cref="PlatformVisual"/> that will be bound to.</param>
        public override void BindToView(PlatformVisual view)
        {
            base.BindToView(view);
            // The view binds straight to this view model, which provides StateName, SignalValues
            // and Language.
            view.DataContext = this;
        }

        /// <summary>
        /// Gets the model controlled by this view model.
        /// </summary>
        public State State
        {
            get { return Element as State; }
        }

        /// <summary>
        /// Gets or sets the label of the state.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Raised if the given value is null.</exception>
        public string StateName
        {
            get { return State.Name; }
            set
            {
                // Null is rejected, so an empty string is the only way to clear the name.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // An unchanged value opens no transaction, so no empty undo entry is added.
                if (State.Name != value)
                {
                    using (var transaction = TransactionManager.BeginTransaction("Change the name", TransactionPurpose.User))
                    {
                        State.Name = value;
                        NotifyPropertyChanged("StateName");
                        // The null-conditional covers a transaction manager that returns no
                        // transaction; the model is still changed then, just without a commit.
                        transaction?.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the SignalValues of the state.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Raised if the given value is null.</exception>
        public string SignalValues
        {
            get { return State.SignalValues; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // As with the name, no transaction is opened when the value is unchanged.
                if (State.SignalValues != value)
                {
                    using (var transaction = TransactionManager.BeginTransaction("Changing Signal Values", TransactionPurpose.User))
                    {
                        State.SignalValues = value;
                        transaction?.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Get the image used to render the state.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Required by base class.")]
        public override IEnumerable<RenderData> RenderData
        {
            get
            {
                string resourceName;
                if (State.IsInitial)
                {
                    // The initial and normal states differ only in which image is used.
                    resourceName = "Resources/Diagram/Initial".NotLocalized();
                }
                else
                {
                    resourceName = "Resources/Diagram/Normal".NotLocalized();
                }

                ViewModelImageData stateImage = new ViewModelImageData(this);
                stateImage.ImageUri = new ResourceUri(typeof(StateViewModel), resourceName);
                stateImage.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Nine-slice with 48-unit borders keeps the corners unscaled while the resizable
                // node stretches.
                stateImage.Slicing = new Thickness(48);
                stateImage.Stretch = System.Windows.Media.Stretch.Fill;
                stateImage.VerticalAlignment = VerticalAlignment.Stretch;
                yield return stateImage;
            }
        }

        /// <summary>
        /// Gets the current language for syntax styling.
        /// </summary>
        public SyntaxLanguage Language
        {
            get { return State.Language; }
        }

        /// <summary>
        /// Gets the title of the element being commented.
        /// </summary>
        public string HelpTitle
        {
            get { return LocalizedStrings.StateHelpTitle; }
        }

        /// <summary>
        /// Gets the summary of the element being commented.
        /// </summary>
        public string HelpSummary
        {
            get { return LocalizedStrings.StateHelpSummary; }
        }

        /// <summary>
        /// Gets the URL to the help location of the element being commented.
        /// </summary>
        public string HelpURL
        {
            get { return "nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=simple-states".NotLocalized(); }
        }
    }
}
