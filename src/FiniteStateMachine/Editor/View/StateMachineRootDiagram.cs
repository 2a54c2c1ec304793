/*
 * Root canvas for state machine diagrams whose constructor turns on grid and object snapping,
 * visible gridlines, control adorners and junction dots.
 */
using System.Windows;
using NationalInstruments.Design;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    /// <summary>
    /// Controls Diagram property settings
    /// </summary>
    public class StateMachineRootDiagram : RootDiagramCanvas
	{
	    /// <summary>
		/// Constructor
		/// </summary>
		public StateMachineRootDiagram()
        {
            DesignerSurfaceProperties.SetCanSnapToGrid(this, true);
            DesignerSurfaceProperties.SetCanSnapToObjects(this, true);
            DesignerSurfaceProperties.SetSnapToGrid(this, true);
			DesignerSurfaceProperties.SetSnapToObjects(this, true);
			DesignerSurfaceProperties.SetShowGridlines(this, true);
			// Items snap in 2-unit steps, while gridlines are drawn every 32 units, so placement
			// is finer than the visible grid.
			DesignerSurfaceProperties.SetSnapToGridSize(this, new Size(2d, 2d));
			DesignerSurfaceProperties.SetGridlineSpacing(this, new Size(32d, 32d));
			DesignerSurfaceProperties.SetShowControlAdorners(this, true);
			DiagramCanvas.DrawJunctionDots = true;
		}
	}
}
