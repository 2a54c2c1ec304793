using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.SplineWiring
{
    /// <summary>
    /// A visual element used for dragging a wire endpoint to disconnect it and connect it to another terminal
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SplinePlugVisual : UserControl, IInteractiveTransactionOwner
    {
        /// <summary>
        /// Set on button down; together with drag detection it gates the start of a disconnect.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Non-null while a drag is in progress; it separates starting a drag from continuing one.
        /// </summary>
        private IActiveTransaction _activeTransaction;

        /// <summary>
        /// Constructor used internally for intializing the designer
        /// </summary>
        public SplinePlugVisual()
        {
            InitializeComponent();
            MouseLeftButtonDown += HandleMouseLeftButtonDown;
            MouseLeftButtonUp += HandleMouseLeftButtonUp;
            MouseMove += HandleMouseMove;
        }

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
            // Capture keeps move and up events coming to this visual once the pointer leaves the
            // ellipse. It is released in CompleteTransaction, or on release when no drag started.
            CaptureMouse();
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            UIPosition position = new UIPosition(this, e);
            // A drag starts once, after the platform drag check passes while the button is down on
            // this visual and no transaction is open.
            if (PlatformMouse.UserStartedDrag(e) && _mouseDown && _activeTransaction == null)
            {
                // The disconnect and every later point move run in inner NoUndo transactions
                // inside this interactive transaction, which stays open until the button is
                // released.
                _activeTransaction = Terminal.TransactionManager.BeginInteractiveTransaction("Disconnect", this);
                using (IActiveTransaction innerTransaction = TransactionManager.BeginTransaction(string.Empty,
                    TransactionPurpose.NoUndo))
                {
                    // The endpoint is detached as soon as the drag starts, before any target
                    // terminal is known.
                    Terminal.ConnectedTerminal = null;
                    innerTransaction.Commit();
                }
            }
            else if (_activeTransaction != null)
            {
                FrameworkElement designerModelVisual =
                    (FrameworkElement)DesignerEditControl.GetDesigner(this).TryGetVisualForModel(Terminal.Diagram);
                using (IActiveTransaction innerTransaction = TransactionManager.BeginTransaction(string.Empty,
                    TransactionPurpose.NoUndo))
                {
                    // The pointer is converted into the model coordinates of the terminal's
                    // diagram visual before being stored on the joint.
                    Terminal.Joint.Point =
                        DesignerSurfaceProperties.GetAsModelPosition(position, designerModelVisual).Point;
                    innerTransaction.Commit();
                }
            }
        }

        private void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
            UIPosition position = new UIPosition(this, e);
            if (_activeTransaction != null)
            {
                FrameworkElement designerModelVisual =
                    (FrameworkElement)DesignerEditControl.GetDesigner(this).TryGetVisualForModel(Terminal.Diagram);
                Point modelVisualPosition =
                    (Point)DesignerSurfaceProperties.GetAsModelPosition(position, designerModelVisual).Point;
                Rect bounds = new Rect(modelVisualPosition, default(Size));
                bounds = bounds.Inflated(10, 10);
                // Only the first Node hit at the release point is tried for reconnection.
                Node node = Terminal.Diagram.HitTest(bounds).OfType<Node>().FirstOrDefault();
                if (node != null)
                {
                    // The rectangle is moved into the node's coordinates before hit-testing its
                    // terminals.
                    bounds = (Rect)Terminal.Diagram.TransformRect(bounds, node);
                    Terminal connectableTerminal =
                        node.HitTest(bounds).OfType<Terminal>().Where(terminal => !terminal.Connected).FirstOrDefault();
                    if (connectableTerminal != null)
                    {
                        using (IActiveTransaction innerTransaction = TransactionManager.BeginTransaction(string.Empty,
                            TransactionPurpose.NoUndo))
                        {
                            Terminal.ConnectedTerminal = connectableTerminal;
                            innerTransaction.Commit();
                        }
                    }
                }
                // Ended without cancelling whether or not a terminal was found, so a drop on empty
                // space leaves the wire disconnected.
                TransactionManager.EndInteractiveTransaction(this, false);
                // Clearing this lets the next drag open a new transaction.
                _activeTransaction = null;
            }
            else
            {
                // A click without a drag opened no transaction, so CompleteTransaction never runs.
                ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Associated wire endpoint
        /// </summary>
        public WireEndpointViewModel WireEndpoint => DataContext as WireEndpointViewModel;

        /// <summary>
        /// Associated wire terminal
        /// </summary>
        public WireTerminal Terminal => WireEndpoint.Terminal;

        /// <summary>
        /// Fill color
        /// </summary>
        public Brush FillColor
        {
            get { return _ellipse.Fill; }
            set { _ellipse.Fill = value; }
        }

        #region IInteractiveTransactionOwner Members

        /// <summary>
        /// Completes transaction
        /// </summary>
        /// <param name="cancel">Whether to cancel the interactive transaction</param>
        public void CompleteTransaction(bool cancel)
        {
            // Capture is released for both cancel and commit, and the drag is over.
            ReleaseMouseCapture();
            _activeTransaction = null;
        }

        /// <summary>
        /// Starts new transaction
        /// </summary>
        /// <param name="newTransaction">New transaction owner</param>
        /// <returns>Returns the transfer policy for the current transaction</returns>
        public TransactionTransferPolicy NewTransactionStarting(IInteractiveTransactionOwner newTransaction)
        {
            // When another transaction starts, the changes from this drag are committed, not
            // rolled back.
            return TransactionTransferPolicy.Commit;
        }

        /// <summary>
        /// Gets the transaction manager of the associated terminal
        /// </summary>
        /// <value>
        /// The transaction manager.
        /// </value>
        public ITransactionManager TransactionManager => Terminal.TransactionManager;
        #endregion
    }
}
