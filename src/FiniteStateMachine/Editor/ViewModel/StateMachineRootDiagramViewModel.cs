/*
 * Root-diagram view model that overlays the diagram control with a read-only text panel of the
 * diagram's signal values and an expand/collapse button, both as adorners. OnViewLoaded builds the
 * text box, binds its text to CollapsibleSignalValues and adds both adorners. OnViewUnloaded
 * removes them and clears every field, so the next load builds them again. ModelPropertyChanged
 * keeps the adorners' visibility, tooltip and enabled state in step with the SignalValues and
 * SignalsCollapsed model properties, then refreshes the text through UpdateTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// The view model for <see cref="FiniteStateMachineRootDiagram"/> model type.
    /// </summary>
    public class StateMachineRootDiagramViewModel : RootDiagramViewModel
    {
        /// <summary>
        /// Set on load only when the view's visual is a StateMachineRootDiagram; it is null
        /// otherwise and after unload.
        /// </summary>
        private StateMachineRootDiagram _rootDiagramControl;
        /// <summary>
        /// Created once per load; a non-null value means both adorners exist too, which
        /// ModelPropertyChanged relies on before touching them.
        /// </summary>
        private TextBox _defaultSignalsTextBox;
        private ExpandCollapseAdorner _buttonAdorner;
        private DiagramSignalsAdorner _defaultSignalsAdorner;

        /// <summary>
        /// Gets a <see cref="FiniteStateMachineRootDiagram"/> instance from <see cref="ElementViewModel.Element"/> property.
        /// </summary>
        public FiniteStateMachineRootDiagram FiniteStateMachineRootStateMachine
        {
            get { return Element as FiniteStateMachineRootDiagram; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateMachineRootDiagramViewModel"/> class.
        /// </summary>
        /// <param name="diagram">Required <see cref="RootDiagram"/>.</param>
        public StateMachineRootDiagramViewModel(RootDiagram diagram)
            : base(diagram)
        {
        }

        /// <summary>
        /// Retrieves the SignalValues to show.
        /// </summary>
        public string CollapsibleSignalValues
        {
            // While collapsed, the text box shows the ellipsis placeholder instead of the values.
            // For example, values "A=1" read as "..." until the panel is expanded.
            get
            {
                if (FiniteStateMachineRootStateMachine.SignalsCollapsed)
                {
                    return "...";
                }
                else
                {
                    return FiniteStateMachineRootStateMachine.SignalValues;
                }
            }
        }

        /// <summary>
        /// Called when the view is loaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            _rootDiagramControl = View.Visual as StateMachineRootDiagram;
            if (_rootDiagramControl != null)
            {
                // This guard keeps a second load without an unload from adding a second pair of
                // adorners.
                if (_defaultSignalsTextBox == null)
                {
                        _defaultSignalsTextBox = new TextBox()
                        {
                            DataContext = this,
                            IsReadOnly = true,
                            AcceptsReturn = true,
                            Visibility = Visibility.Visible,
                            Margin = new Thickness(0, 9, 5, 0)
                        };

                    // One-way binding to CollapsibleSignalValues, a value computed from the model,
                    // which ModelPropertyChanged refreshes by calling UpdateTarget.
                    Binding signalValuesBinding = new Binding("CollapsibleSignalValues")
                    {
                        BindsDirectlyToSource = true,
                        Mode = BindingMode.OneWay
                    };
                    _defaultSignalsTextBox.SetBinding(TextBox.TextProperty, signalValuesBinding);

                    if (_defaultSignalsTextBox != null)
                    {
                        // The adorners go on the layer above the root diagram control so they draw
                        // over it. The signals panel starts collapsed when there are no signal
                        // values.
                        AdornerLayer decoratorAdornerLayer = AdornerLayer.GetAdornerLayer(_rootDiagramControl);
                        _defaultSignalsAdorner = new DiagramSignalsAdorner(_rootDiagramControl, _defaultSignalsTextBox);
                        _defaultSignalsAdorner.Visibility = string.IsNullOrEmpty(FiniteStateMachineRootStateMachine.SignalValues) ? Visibility.Collapsed : Visibility.Visible;
                        decoratorAdornerLayer.Add(_defaultSignalsAdorner);

                        if (_buttonAdorner == null)
                        {
                            _buttonAdorner = new ExpandCollapseAdorner(_rootDiagramControl, FiniteStateMachineRootStateMachine)
                            {
                                Margin = new Thickness(-2, 5, 0, 0)
                            };
                            // The button copies the panel's visibility, so both appear or
                            // disappear together.
                            _buttonAdorner.Visibility = _defaultSignalsAdorner.Visibility;
                            decoratorAdornerLayer.Add(_buttonAdorner);
                        }

                        if (FiniteStateMachineRootStateMachine.SignalsCollapsed)
                        {
                            // The text box shows the ellipsis at this point, so the tooltip takes
                            // the full signal values from the model.
                            _defaultSignalsAdorner.ToolTip = FiniteStateMachineRootStateMachine.SignalValues;
                            // A disabled text box takes no focus or selection while it shows only
                            // the placeholder.
                            _defaultSignalsTextBox.IsEnabled = false;
                        }
                        else
                        {
                            _defaultSignalsAdorner.ToolTip = null;
                            _defaultSignalsTextBox.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the view is unloaded.
        /// </summary>
        protected override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            if (_rootDiagramControl != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_rootDiagramControl);
                if (adornerLayer != null)
                {
                    // Each adorner is removed only if it is still on this control's layer. The
                    // fields are cleared even when the layer is gone, so the next load starts
                    // fresh.
                    Adorner[] adorners = adornerLayer.GetAdorners(_rootDiagramControl);
                    if (adorners != null)
                    {
                        if (adorners.Contains(_buttonAdorner))
                        {
                            adornerLayer.Remove(_buttonAdorner);
                        }

                        if (adorners.Contains(_defaultSignalsAdorner))
                        {
                            adornerLayer.Remove(_defaultSignalsAdorner);
                        }
                    }
                }

                _defaultSignalsAdorner = null;
                _defaultSignalsTextBox = null;
                _buttonAdorner = null;

                _rootDiagramControl = null;
            }
        }

        /// <summary>
        /// Called when a model property has changed.
        /// </summary>
        /// <param name="modelElement">The element in the model that is the kind of <see cref="FiniteStateMachineRootDiagram"/>.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="transactionItem">An active transaction item.</param>
        public override void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            base.ModelPropertyChanged(modelElement, propertyName, transactionItem);

            if (propertyName.Equals("SignalValues"))
            {
                if (_defaultSignalsTextBox != null)
                {
                    if (string.IsNullOrEmpty(FiniteStateMachineRootStateMachine.SignalValues))
                    {
                        // Empty values hide both adorners with Hidden, which keeps their layout
                        // space, unlike the Collapsed state set when they are created.
                        _defaultSignalsAdorner.Visibility = Visibility.Hidden;
                        _buttonAdorner.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        _defaultSignalsAdorner.Visibility = Visibility.Visible;
                        _buttonAdorner.Visibility = Visibility.Visible;
                    }

                    // A collapsed panel shows the values only in its tooltip, so it follows them.
                    if (FiniteStateMachineRootStateMachine.SignalsCollapsed)
                    {
                        _defaultSignalsAdorner.ToolTip = FiniteStateMachineRootStateMachine.SignalValues;
                    }

                    // Pushes the current CollapsibleSignalValues into the text box.
                    UpdateTarget();
                }
            }
            else if (propertyName == "SignalsCollapsed")
            {
                if (_defaultSignalsTextBox != null)
                {
                    if (FiniteStateMachineRootStateMachine.SignalsCollapsed)
                    {
                        // The tooltip copies the text box's current text before UpdateTarget runs.
                        // Coming from the expanded state, that text is still the full signal
                        // values, not the ellipsis.
                        _defaultSignalsAdorner.ToolTip = _defaultSignalsTextBox.Text;
                        _defaultSignalsTextBox.IsEnabled = false;
                    }
                    else
                    {
                        _defaultSignalsAdorner.ToolTip = null;
                        _defaultSignalsTextBox.IsEnabled = true;
                    }

                    UpdateTarget();
                }
            }
        }

        private void UpdateTarget()
        {
            // Returns early after unload or when the view was not a StateMachineRootDiagram. The
            // null-conditional covers a text box with no binding.
            if (_rootDiagramControl == null)
            {
                return;
            }

            _defaultSignalsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }
    }
}
