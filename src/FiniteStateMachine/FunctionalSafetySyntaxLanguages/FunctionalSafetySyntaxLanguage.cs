using System.Collections.Generic;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.AutoCompletion;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages
{
  /// <summary>
  /// Represents the syntax language that defines logic code that has no
  /// dependency on a particular platform.
  /// </summary>
  public class FunctionalSafetySyntaxLanguage : SyntaxLanguage
  {
    /// <summary>
    /// Defines a language key
    /// </summary>
    public const string LanguageKey = "FunctionalSafetyAutoCompletionLanguage";

    /// <summary>
    /// Initializes a new instance of the Language
    /// </summary>
    /// <param name="element">The element to which this language belongs.</param>
    public FunctionalSafetySyntaxLanguage(Element element)
      : base(LanguageKey)
    {
      // The type check is exact, so subclasses of Transition or TransitionCondition get state
      // completion.
      if (element.GetType() == typeof(Transition) || element.GetType() == typeof(TransitionCondition))
        RegisterService(new TransitionConditionAutoCompletionProvider(element));
      else
        RegisterService(new StateAutoCompletionProvider(element));
    }

    /// <summary>
    /// A list of character operators for FCS
    /// </summary>
    public static IReadOnlyCollection<string> CharacterOperators { get; } = new List<string>
    {
      "&", "+", "*", "|", "!", "("
    };

    /// <summary>
    /// A list of word operators for FCS
    /// </summary>
    public static IReadOnlyCollection<string> WordOperators { get; } = new List<string>
    {
      "and", "or", "not"
    };

    /// <summary>
    /// A list of analog input channel operators for FCS
    /// </summary>
    public static IReadOnlyCollection<string> AnalogInputChannelOperators { get; } = new List<string>
    {
      ".HighHigh", ".High", ".HH", ".H", ".LowLow", ".Low", ".LL", ".L", ".Normal", ".N"
    };
  }
}
