// Stand-in for the host framework (NationalInstruments.SourceModel): element visitors.
namespace NationalInstruments.SourceModel
{
    /// <summary>Whether an AcceptVisitor override runs its base visit before or after its own visit.</summary>
    public enum ElementVisitorBaseCalling
    {
        Before,
        After
    }

    /// <summary>Visits elements; a base AcceptVisitor calls the method of the nearest framework type and never walks children.</summary>
    public interface IElementVisitor
    {
        ElementVisitorBaseCalling BaseCalling { get; }

        void VisitElement(Element element);

        void VisitContent(Content content);

        void VisitNode(Node node);

        void VisitStructure(Structure structure);

        void VisitSimpleStructure(SimpleStructure simpleStructure);

        void VisitBorderNode(BorderNode borderNode);

        void VisitTunnel(Tunnel tunnel);

        void VisitSimpleTunnel(SimpleTunnel simpleTunnel);

        void VisitTerminal(Terminal terminal);

        void VisitWire(Wire wire);

        void VisitDiagram(Diagram diagram);

        void VisitDefinition(Definition definition);
    }

    public interface IFunctionDefinitionVisitor : IElementVisitor
    {
        void VisitFunctionDefinition(NationalInstruments.MocCommon.SourceModel.FunctionDefinition functionDefinition);
    }
}
