/*
 * Checks which completion items the editor offers while text is typed into the languages of
 * states, compound states, transitions and transition conditions. Each test gets a fresh
 * configured document from Document(). Add puts an element on its first root diagram, Editor binds
 * a new SyntaxEditor to that element's language, and Offered types text and reads whatever
 * completion session the typing left open. State text offers assignable signals and then the
 * values the signal left of the equals takes. Condition text offers inputs, analog operators,
 * faults and warnings, and opens only at the start or after an operator.
 */
using System;
using System.Linq;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using Xunit;

namespace FunctionalSafety.Tests
{
    public class AutoCompletionTests
    {
        /// <summary>
        /// Analog operator items for AI0 under the triple configuration; they are merged with the
        /// other expected condition items and sorted case-insensitively in the conditions test.
        /// </summary>
        private static readonly string[] AnalogOperators = { "AI0.H", "AI0.HH", "AI0.High", "AI0.HighHigh", "AI0.L", "AI0.LL", "AI0.Low", "AI0.LowLow", "AI0.N", "AI0.Normal" };

        /// <summary>
        /// A field initializer, so xUnit's new instance per test gives each test its own document
        /// and elements added by one test never reach another's completions.
        /// </summary>
        private readonly FiniteStateMachineDefinition _document = Document();

        /// <summary>An NI9351 document: variables Var0 and LightT, DI0 with test pulse (its test pulse fault fail-safe), DO0 basic, AI0 triple (AI1, AI2 reserved), the user LED.</summary>
        private static FiniteStateMachineDefinition Document()
        {
            // The cast throws if the host's new document is anything other than a state machine
            // definition.
            var document = (FiniteStateMachineDefinition)new PluginHost().CreateDocument();
            document.SetModuleType(SafetyModuleType.NI9351);
            var configuration = document.Configuration;
            // Two variables are added; the expected items show the first as Var0, and the second
            // is renamed LightT on the next line.
            configuration.AddVariable();
            configuration.AddVariable();
            configuration.VariableChannels.Last().Name = "LightT";
            StateMachineSketch.Use(configuration.DigitalInputChannels.First(), "InputTestPulseConfiguration");
            // Single throws unless exactly one DI0 fault has that name; DI0.TestPulseFault is
            // absent from the condition items expected below, while the other channel faults
            // appear.
            configuration.DigitalInputChannels.First().ActiveConfiguration.Faults.Single(f => f.FullFaultName == "DI0.TestPulseFault").FailSafe = true;
            StateMachineSketch.Use(configuration.DigitalOutputChannels.First(), "BasicDigitalOutputConfiguration");
            StateMachineSketch.Use(configuration.AnalogChannels.First(), "TripleAnalogInputConfiguration");
            return document;
        }

        /// <summary>
        /// Adds the element to the first root diagram before its Language is read, and returns the
        /// concrete State, Transition or CompoundState so callers can use it directly.
        /// </summary>
        private T Add<T>(T element)
            where T : Element, IViewElement
        {
            _document.RootDiagrams.First().AddChild(element);
            return element;
        }

        private SyntaxEditor StateEditor() => Editor(Add(State.Create(ElementCreateInfo.ForNew)).Language);

        private SyntaxEditor ConditionEditor()
        {
            var transition = Add(Transition.Create(ElementCreateInfo.ForNew));
            // The condition editor uses the language of a TransitionCondition comment created on a
            // new transition with no segment given, not the transition's own language.
            return Editor(transition.CreateComment<TransitionCondition>(null, new SMPoint(0, 0)).Language);
        }

        private static SyntaxEditor Editor(SyntaxLanguage language)
        {
            // A new editor per call, so text, caret and completion session start empty.
            var editor = new SyntaxEditor();
            editor.Document.Language = language;
            return editor;
        }

        /// <summary>Types the text at the caret and gives the items of the completion session then open (none when closed).</summary>
        private static string[] Offered(SyntaxEditor editor, string typed)
        {
            // Text is typed at the caret rather than assigned, so the language's typing handling
            // runs and can open a session.
            editor.ActiveView.TypeText(typed);
            // A null CompletionSession means nothing is open and gives an empty array, which the
            // Empty assertions rely on.
            return editor.CompletionSession?.Items.Select(i => i.Text).ToArray() ?? Array.Empty<string>();
        }

        [Fact]
        public void StateActionsOfferSignalsThenTheValuesTheyTake()
        {
            var editor = StateEditor();
            // Typing V lists every assignable signal, DO0, both variables and the user LED, but no
            // input such as DI0 or AI0.
            Assert.Equal(new[] { "DO0", "LightT", "UserLED0", "Var0" }, Offered(editor, "V"));
            // Clears the first line; the later assignments start a new line with \n instead.
            editor.Text = string.Empty;
            Assert.Equal(new[] { "False", "True" }, Offered(editor, "Var0 = T"));
            // DO0 under the basic output configuration adds Flash and Passthrough, while UserLED0
            // below adds only Flash, so the values offered depend on the signal.
            Assert.Equal(new[] { "False", "Flash", "Passthrough", "True" }, Offered(editor, "\nDO0 = P"));
            Assert.Equal(new[] { "False", "Flash", "True" }, Offered(editor, "\nUserLED0=F"));
        }

        [Fact]
        public void ValuesAreOfferedForTheSignalLeftOfTheEqualsOnly()
        {
            var editor = StateEditor();
            Assert.Equal(new[] { "False", "True" }, Offered(editor, "LightT = T"));
            // DI0 is an input, so nothing is offered after DI0 = even though it is typed as an
            // assignment.
            Assert.Empty(Offered(editor, "\nDI0 = T"));
        }

        [Fact]
        public void ConditionsOfferInputsAnalogOperatorsFaultsAndWarnings()
        {
            // Typing D does not narrow the list, since LightT, Var0 and the AI0 items are expected
            // too; the case-insensitive sort matches the session's order.
            var expected = AnalogOperators.Concat(new[]
            {
                "AI0.DiscrepancyFault", "AI0.DiscrepancyWarning", "AI0.OvercurrentFault", "DI0", "DI0.OvercurrentFault",
                "DO0.OpenCircuitFault", "DO0.OvercurrentFault", "DO0.ReadbackFault", "LightT", "Var0",
            }).OrderBy(s => s, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(expected, Offered(ConditionEditor(), "D"));
        }

        [Fact]
        public void CommittingACompletionPutsTheItemInTheText()
        {
            var editor = StateEditor();
            editor.ActiveView.TypeText("Li");
            // Commit replaces the typed prefix Li with the selected item and closes the session.
            editor.CompletionSession.Commit();
            Assert.Equal("LightT", editor.Text);
            Assert.Null(editor.CompletionSession);
        }

        [Fact]
        public void TransitionsTakeConditionCompletionAndCompoundStatesStateCompletion()
        {
            // A transition's own language behaves like the condition language and offers the input
            // DI0.
            Assert.Contains("DI0", Offered(Editor(Add(Transition.Create(ElementCreateInfo.ForNew)).Language), "D"));
            // A compound state's language offers state items such as UserLED0 and leaves out
            // inputs.
            var compound = Offered(Editor(Add(CompoundState.Create(ElementCreateInfo.ForNew)).Language), "D");
            Assert.Contains("UserLED0", compound);
            Assert.DoesNotContain("DI0", compound);
        }

        [Fact]
        public void ConditionCompletionOpensAfterAnOperatorOrAtTheStartOnly()
        {
            // Completion opens after &, (, and or not; after a bare operand such as DI0 or an
            // unknown word x it stays closed.
            Assert.NotEmpty(Offered(ConditionEditor(), "DI0&(V"));
            Assert.NotEmpty(Offered(ConditionEditor(), "DI0 and V"));
            Assert.NotEmpty(Offered(ConditionEditor(), "not V"));
            Assert.Empty(Offered(ConditionEditor(), "DI0 V"));
            Assert.Empty(Offered(ConditionEditor(), "x V"));
        }

        [Fact]
        public void ConditionCompletionReadsTheTextBeforeTheCaret()
        {
            var editor = ConditionEditor();
            editor.Text = " and DI0";
            // With the caret at offset 0 only text before the caret counts, so the following ' and
            // DI0' does not stop completion.
            editor.Caret.Offset = 0;
            Assert.NotEmpty(Offered(editor, "V"));
            // The preceding and is still found when a line break separates it from the typed text.
            editor.Text = "DI0 and\n";
            Assert.NotEmpty(Offered(editor, "V"));
        }
    }
}
