using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages;
using NationalInstruments.DataTypes;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
  /// <summary>
  /// Represents a finite state machine transition.
  /// </summary>
  public class Transition : ManhattanWire
  {
    /// <summary>
    /// The default value of the InnerWireThickness
    /// </summary>
    public new const double DefaultInnerWireThickness = 2.0;

    /// <summary>
    /// The default value of the OuterWireThickness
    /// </summary>
    public new const double DefaultOuterWireThickness = 4.0;

    /// <summary>
    /// The element's XML tag name.
    /// </summary>
    private const string ElementName = nameof(Transition);

    /// <summary>
    /// Initializes a new instance of the <see cref="Transition"/> class.
    /// </summary>
    protected Transition()
    {
      // The language picks its completion provider from the runtime type of this element, so every
      // transition gets condition completion rather than state completion.
      Language = new FunctionalSafetySyntaxLanguage(this);
    }

    /// <summary>
    /// Gets the XML element name.
    /// </summary>
    public override XName XmlElementName
    {
      // The namespace must match the one in the Create factory attribute, or saved transitions
      // will not load back.
      get { return XName.Get(ElementName, "http://www.ni.com/CompactRio/FunctionalSafety/Common"); }
    }

    /// <summary>
    /// Gets a value indicating whether the transition supports an attached guard.
    /// </summary>
    public bool SupportsCondition => ReferenceEquals(this, FinalSegment());

    /// <summary>
    /// Gets a value indicating the transition's priorities.
    /// </summary>
    private IEnumerable<TransitionPriority> Priorities
    {
      get
      {
        // Returns null rather than an empty sequence when the transition is not inside a diagram,
        // so callers must check before enumerating.
        Element parentDiagram = GetFirstAncestorOfType<Diagram>();
        if (parentDiagram == null)
          return null;
        return parentDiagram.Components.OfType<TransitionPriority>().Where(p => ReferenceEquals(p.AttachedTo, this));
      }
    }

    /// <summary>
    /// Adds a new priority to the given source state and updates the corresponding priorities.
    /// </summary>
    /// <param name="sourceState">The state that the given priority is made against.</param>
    public void AddPriority(IState sourceState)
    {
      // Only acts when one of this segment's own inputs is wired directly to the given state, so
      // sources reached through tunnels get no marker on this segment.
      if (InputTerminals.Select(t => t.ConnectedTerminal).All(t => t?.GetFirstAncestorOfType<IState>() != sourceState))
        return;
      // A transition without a destination state gets no priority.
      if (DestinationState == null)
        return;
      // The source state's transitions are refreshed first so the priority number is computed from
      // its current set of outgoing transitions.
      sourceState.UpdateTransitions();
      Diagram containingDiagram = GetFirstAncestorOfType<Diagram>();
      // At most one priority exists per pair of transition and source state; an existing one is
      // renumbered instead of a second being added.
      TransitionPriority priority = containingDiagram.Components.OfType<TransitionPriority>().FirstOrDefault(p => ReferenceEquals(p.AttachedTo, this) && ReferenceEquals(p.SourceState, sourceState));
      if (priority != null)
      {
        priority.UpdatePriority();
      }
      else
      {
        priority = new TransitionPriority(sourceState)
        {
          AttachedTo = this,
          Visible = true
        };
        containingDiagram.AddContent(priority);
        // Bounds can only be placed after the priority is in the diagram and attached to this
        // transition.
        priority.UpdateBounds();
      }
    }

    /// <summary>
    /// Removes any priorities that shouldn't be present.
    /// </summary>
    public void CleanPriorities()
    {
      Diagram diagram = GetFirstAncestorOfType<Diagram>();
      // Without a destination every attached priority is dropped; otherwise only those whose
      // source state no longer feeds this segment directly.
      IEnumerable<TransitionPriority> unattachedPriorities = DestinationState == null
        ? Owner?.Components.OfType<TransitionPriority>()
          .Where(p => ReferenceEquals(p.AttachedTo, this))
        : Owner?.Components.OfType<TransitionPriority>()
          .Where(p => ReferenceEquals(p.AttachedTo, this) && !LocalSourceStates.Contains(p.SourceState)).ToList();
      // The query is materialised before removal so the diagram's component list is not changed
      // while it is being enumerated.
      unattachedPriorities?.ToList().ForEach(c => diagram.RemoveContent(c));
    }
    
    /// <summary>
    /// Gets the diagram that holds the owner of the transition.
    /// </summary>
    internal Diagram ContainingDiagram
    {
      get { return Owner?.Owner?.Owner as Diagram; }
    }

    /// <summary>
    /// Gets a hash between the sourced state and the transition.
    /// </summary>
    internal IEnumerable<IState> SourceStates
    {
      get
      {
        HashSet<Terminal> hash = new HashSet<Terminal>();
        Transition finalSegment = FinalSegment();
        if (finalSegment == null)
          return null;
        // Sources are gathered from the final segment, so every segment of one routed transition
        // reports the same source states.
        return finalSegment.InputTerminals.SelectMany(t => GetSourceStateHelper(t, hash)).Where(s => s != null).Distinct();
      }
    }

    /// <summary>
    /// Gets a hash between the sourced state (only on current diagram) and the transition.
    /// </summary>
    internal IEnumerable<IState> LocalSourceStates
    {
      get
      {
        // Narrows the source states to those wired straight to this segment's inputs, as opposed
        // to those reached through compound-state tunnels.
        return SourceStates?.Where(s => InputTerminals
          .Select(t => t.ConnectedTerminal?.GetFirstAncestorOfType<IState>()).Where(n => n != null).Contains(s));
      }
    }

    /// <summary>
    /// Gets the state to which the transition is connected.
    /// </summary>
    internal IState DestinationState
    {
      get { return FinalSegment()?.OutputTerminals.FirstOrDefault()?.ConnectedTerminal?.GetFirstAncestorOfType<IState>(); }
    }

    /// <summary>
    /// Maps a single state that may be reached by traversing the given terminal and any nested transitions.
    /// </summary>
    /// <param name="terminal">The terminal to traverse.</param>
    /// <param name="hash">Terminals already traversed.</param>
    private static IEnumerable<IState> GetSourceStateHelper(Terminal terminal, HashSet<Terminal> hash)
    {
      // The terminal set stops the walk on a tunnel loop, so a cycle yields no state instead of
      // recursing forever.
      if (hash.Contains(terminal) || terminal.Equals(null))
        return Enumerable.Empty<IState>();
      hash.Add(terminal);
      
      if (terminal.ConnectedTerminal?.Owner is State state)
        return new List<IState> { state };
      
      StateMachineTunnel parentTunnel = terminal.ConnectedTerminal?.Owner as StateMachineTunnel;
      BorderNodeTerminal oppositeTerminal =
        parentTunnel?.GetOppositePrimaryTerminals((BorderNodeTerminal)terminal.ConnectedTerminal).FirstOrDefault();
      
      // Only an output tunnel terminal that is wired inside leads on to an inner segment; that
      // segment's inputs are followed further back.
      if (oppositeTerminal != null && oppositeTerminal.Direction == Direction.Output && oppositeTerminal.Connected)
      {
        Transition connectedTransition = oppositeTerminal.ConnectedTerminal?.Owner as Transition;
        return connectedTransition?.InputTerminals.SelectMany(t => GetSourceStateHelper(t, hash))
          .Where(s => s != null).Distinct();
      }

      // An unwired or input-side tunnel terminal makes the enclosing state of the tunnel the
      // source, which can be null.
      return new List<IState> { parentTunnel?.GetFirstAncestorOfType<IState>() };
    }

    /// <summary>
    /// Gets a collection containing all transitions that are routed into the given terminal.
    /// </summary>
    /// <returns>All segments of the transition that are drawn on the final diagram, including <c>this</c>.</returns>
    public IEnumerable<Transition> GetTransitionTree()
    {
      bool hasCycle;
      return GetTransitionTree(out hasCycle);
    }

    /// <summary>
    /// Gets a collection containing all transitions that are routed into the given terminal.
    /// </summary>
    /// <param name="hasCycle">Value indicating whether the graph has a cycle or not.</param>
    /// <returns>All segments of the transition that are drawn on the final diagram, including <c>this</c>.</returns>
    private IEnumerable<Transition> GetTransitionTree(out bool hasCycle)
    {
      Transition finalSegment = FinalSegment(out hasCycle);
      // A cyclic chain yields an empty tree, and hasCycle stays true for the caller.
      if (finalSegment == null || hasCycle)
        return Enumerable.Empty<Transition>();
      HashSet<Terminal> hash = new HashSet<Terminal>();
      bool tempHasCycle = false;
      var collection = finalSegment.InputTerminals
        .SelectMany(t => GetTransitionTreeHelper(t, hash, ref tempHasCycle)).Where(t => t != null).Distinct().ToList();
      // The final segment is added last, after the segments that lead into it.
      collection.Add(finalSegment);
      hasCycle = hasCycle || tempHasCycle;
      return collection;
    }

    /// <summary>
    /// Maps a single transition that may be reached by traversing the given terminal and any nested transitions.
    /// </summary>
    /// <param name="terminal">The terminal to traverse.</param>
    /// <param name="hash">Terminals already traversed.</param>
    /// <param name="hasCycles">Value indicating whether the graph has a cycle or not.</param>
    private static IEnumerable<Transition> GetTransitionTreeHelper(Terminal terminal, HashSet<Terminal> hash,
      ref bool hasCycles)
    {
      // Once a cycle has been seen, every further call returns empty, and revisiting a terminal
      // marks a cycle.
      if (hash.Contains(terminal) || hasCycles)
      {
        hasCycles = true;
        return Enumerable.Empty<Transition>();
      }
      hash.Add(terminal);

      // Reaching a state ends this branch; states themselves are not transitions and are not
      // collected.
      if (terminal?.ConnectedTerminal?.Owner is State)
        return Enumerable.Empty<Transition>();

      StateMachineTunnel parentTunnel = terminal?.ConnectedTerminal?.Owner as StateMachineTunnel;
      BorderNodeTerminal oppositeTerminal =
        parentTunnel?.GetOppositePrimaryTerminals((BorderNodeTerminal)terminal.ConnectedTerminal).FirstOrDefault();
      if (oppositeTerminal != null && oppositeTerminal.Direction == Direction.Output && oppositeTerminal.Connected)
      {
        Transition connectedTransition = oppositeTerminal.ConnectedTerminal?.Owner as Transition;
        if (connectedTransition != null)
        {
          var list = new List<Transition> {connectedTransition};
          bool nestedHasCycles = false;
          connectedTransition.InputTerminals.ForEach(t =>
          {
            list.AddRange(GetTransitionTreeHelper(t, hash, ref nestedHasCycles));
          });
          hasCycles = hasCycles || nestedHasCycles;
          return list;
        }
      }

      return Enumerable.Empty<Transition>();
    }

    /// <summary>
    /// Gets the final segment of the transition, the one that ends at the destination state.
    /// </summary>
    /// <returns>The final segment, or null if the segments form a cycle.</returns>
    internal Transition FinalSegment()
    {
      bool hasCycle;
      return FinalSegment(out hasCycle);
    }

    /// <summary>
    /// Gets the final segment of the transition, the one that ends at the destination state.
    /// </summary>
    /// <returns>The final segment, or null if the segments form a cycle.</returns>
    private Transition FinalSegment(out bool hasCycle)
    {
      var hash = new HashSet<Transition>();
      return FinalSegmentHelper(hash, out hasCycle);
    }

    /// <summary>
    /// Follows the transition through tunnels until its final segment is reached.
    /// </summary>
    /// <returns>The final segment, or null if the segments form a cycle.</returns>
    private Transition FinalSegmentHelper(ISet<Transition> hash, out bool hasCycle)
    {
      if (hash.Contains(this))
      {
        hasCycle = true;
        return null;
      }
      hasCycle = false;
      Terminal outputTerminal = OutputTerminals.FirstOrDefault();
      // The ancestor search stops at the diagram, so a tunnel on a compound state counts as a
      // destination that is not a plain State.
      IState destination = outputTerminal?.ConnectedTerminal?.GetFirstAncestorOfType<IState>(StopAtAncestor.Diagram);
      // An unconnected segment, or one ending on a State, is its own final segment.
      if (destination == null || destination is State)
        return this;
      hash.Add(this);
      StateMachineTunnel parentTunnel = outputTerminal?.ConnectedTerminal?.Owner as StateMachineTunnel;
      BorderNodeTerminal oppositeTerminal =
        parentTunnel?.GetOppositePrimaryTerminals((BorderNodeTerminal) outputTerminal.ConnectedTerminal).FirstOrDefault();
      // Only a tunnel whose inner side is an input wired to another segment is followed; otherwise
      // this segment ends the chain.
      if (oppositeTerminal != null && oppositeTerminal.Direction == Direction.Input && oppositeTerminal.Connected)
        return (oppositeTerminal.ConnectedTerminal?.Owner as Transition)?.FinalSegmentHelper(hash, out hasCycle);
      return this;
    }

    /// <summary>
    /// Checks whether this transition and any transitions tunneled in are cyclical.
    /// </summary>
    /// <returns>True if the state contains a cycle, false otherwise.</returns>
    internal bool HasCycle()
    {
      bool hasCycle;
      GetTransitionTree(out hasCycle);
      return hasCycle;
    }

    /// <summary>
    /// Gets the first segment's text as a <see cref="string"/>.
    /// </summary>
    public string Condition => SupportsCondition ? Comment?.Text ?? String.Empty : FinalSegment()?.Condition ?? String.Empty;

    /// <summary>
    /// Gets the first segment of the <see cref="Transition"/>'s comment as a <see cref="WireComment"/>.
    /// </summary>
    public WireComment ValidComment => FinalSegment()?.Comment;

    /// <summary>
    /// The language for which code completion will be provided
    /// </summary>
    public SyntaxLanguage Language { get; }

    /// <summary>
    /// Called when creating the object from XML.
    /// </summary>
    /// <param name="elementCreateInfo">Information about the view element to create.</param>
    /// <returns>The <see cref="Transition"/> created.</returns>
    [XmlParserFactoryMethod(ElementName, "http://www.ni.com/CompactRio/FunctionalSafety/Common")]
    public static Transition Create(IElementCreateInfo elementCreateInfo)
    {
      Transition transition = new Transition();
      transition.Init(elementCreateInfo);
      return transition;
    }

    /// <summary>
    /// Gets the item type to use for a data node when storing this type.
    /// </summary>
    public static NIType TransitionType => Factory.Void;

    #region Overridden Methods

    /// <summary>
    /// Lets the visitor visit this object.
    /// </summary>
    /// <param name="visitor">Visitor instance.</param>
    public override void AcceptVisitor(IElementVisitor visitor)
    {
      // The visitor's BaseCalling setting decides whether the base visit runs before or after the
      // transition visit.
      if (visitor.BaseCalling == ElementVisitorBaseCalling.Before)
      {
        base.AcceptVisitor(visitor);
      }
      (visitor as IStateMachineVisitor)?.VisitTransition(this);
      if (visitor.BaseCalling == ElementVisitorBaseCalling.After)
      {
        base.AcceptVisitor(visitor);
      }
    }

    /// <summary>
    /// This method will fire when the Source, Target, Owner, or parent terminal Owner of the current Element changes.
    /// </summary>
    /// <param name="oldOwner">Former Owner of the current Element.</param>
    protected override void OnEveryOwnerChangedNonTransacting(Element oldOwner)
    {
      base.OnEveryOwnerChangedNonTransacting(oldOwner);
      IEnumerable<IState> states = SourceStates;
      if (states == null)
        return;
      states.ForEach(s => { s.UpdateTransitions(); });
    }

    /// <summary>
    /// Called when a property has been transacted.
    /// </summary>
    /// <param name="item">The transaction item that changed.</param>
    protected override void OnPropertyTransacted(TransactionItem item)
    {
      base.OnPropertyTransacted(item);
      HandleUpdatingTransition();
    }

    /// <summary>
    /// Removes links to the source and destination states and priorities before deleting the wire.
    /// </summary>
    public override void DeleteWire()
    {
      // Sources are captured before deletion, because once the wire is gone they can no longer be
      // found from it.
      List<IState> listOfStates = SourceStates?.ToList();

      Priorities.ToList().ForEach(p => p.Delete());
      base.DeleteWire();

      // The former source states are refreshed after removal so they drop this transition.
      listOfStates?.ForEach(s => { s.UpdateTransitions(); });
    }

    /// <summary>
    /// Called when the owner has changed as a result of a "smart" operation.  
    /// This method can only change things because of the transaction type associated with it.
    /// </summary>
    /// <param name="oldOwner">Former Owner of the current Element.</param>
    protected override void OnOwnerChangedFromNewTransaction(Element oldOwner)
    {
      base.OnOwnerChangedFromNewTransaction(oldOwner);
      // Priorities stay in the old owner's components after a move, so they are deleted there.
      if (oldOwner != null && oldOwner != Owner)
        oldOwner.Components.OfType<TransitionPriority>().Where(p => ReferenceEquals(p.AttachedTo, this)).ToList()
          .ForEach(p => p.Delete());
      HandleUpdatingTransition();
    }

    /// <summary>
    /// Updates state links upon a transition change.
    /// </summary>
    private void HandleUpdatingTransition()
    {
      IEnumerable<IState> sourceStateHolder = SourceStates;
      // Stale priorities are removed before new ones are added, so a source no longer wired loses
      // its marker.
      CleanPriorities();
      if (sourceStateHolder == null)
        return;
      sourceStateHolder.ForEach(AddPriority);
    }

    #endregion Overridden Methods
  }
}
