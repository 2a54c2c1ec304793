// Stand-in for the host framework (NationalInstruments.SourceModel, .Compiler, .Core.IO, NationalInstruments): the
// members of framework types that only the editor uses (hit testing, joint walks, interactive transactions, the
// compile command's lookups). Compile-only: no UI runs here, so bodies are the simplest that compile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.SourceModel
{
    /// <summary>An item of a walk and whether it is where the walk started.</summary>
    public struct AdjacentOrderedPair<T>
    {
        public AdjacentOrderedPair(T current, bool isStart)
        {
            Current = current;
            IsStart = isStart;
        }

        public T Current { get; }

        public bool IsStart { get; }
    }

    /// <summary>The joints a Manhattan joint meets on each side.</summary>
    public sealed class ManhattanWireJointSiblingCollection
    {
        public WireJoint TopJoint { get; set; }

        public WireJoint LeftJoint { get; set; }

        public WireJoint RightJoint { get; set; }

        public WireJoint BottomJoint { get; set; }
    }

    /// <summary>Records property changes of an element in the running transaction.</summary>
    public sealed class ElementTransactionRecruiter
    {
        public void EnlistPropertyItem<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> setValue, TransactionHints hints) =>
            TransactionRecruiter.EnlistPropertyItem(element, propertyName, oldValue, newValue, setValue, hints);
    }

    public static class EditorModelExtensions
    {
        extension(Element element)
        {
            public ElementTransactionRecruiter TransactionRecruiter => new ElementTransactionRecruiter();

            public bool IsDetachedOrDetaching() => element.State == ElementState.Deleted;

            /// <summary>The target the element's document is built for.</summary>
            public Envoy GetOwningTrueTargetScope() => null;
        }

        extension(Diagram diagram)
        {
            public IEnumerable<Element> HitTest(Rect bounds) => Enumerable.Empty<Element>();

            public Rect TransformRect(Rect bounds, Element target) => bounds;
        }

        extension(Node node)
        {
            public IEnumerable<Element> HitTest(Rect bounds) => Enumerable.Empty<Element>();
        }

        extension(BorderNode borderNode)
        {
            public void EnsureView(EnsureViewHints hints)
            {
            }
        }

        extension(Wire wire)
        {
            public IEnumerable<WireTerminal> WireTerminals => wire.Components.OfType<WireTerminal>();

            public NIType DataType => NIType.Unset;

            public IEnumerable<AdjacentOrderedPair<WireJoint>> WalkJoints(WireJoint start) => Enumerable.Empty<AdjacentOrderedPair<WireJoint>>();

            public IWiringBehavior GetWiringBehavior() => null;

            public void DeleteSegments(IEnumerable<WireSegment> segments, IWiringBehavior wiringBehavior)
            {
            }
        }

        extension(WireTerminal terminal)
        {
            public WireableTerminal ConnectedWireableTerminal => terminal.ConnectedTerminal as WireableTerminal;
        }

        extension(WireJoint joint)
        {
            public SMPoint Point
            {
                get => new SMPoint(joint.X, joint.Y);
                set
                {
                    joint.X = value.X;
                    joint.Y = value.Y;
                }
            }

            public IEnumerable<WireJoint> AdjacentJoints => Enumerable.Empty<WireJoint>();
        }

        extension(ManhattanWireJoint joint)
        {
            public ManhattanWireJointSiblingCollection ManhattanAdjacentJoints => new ManhattanWireJointSiblingCollection();
        }

        extension(WireSegment segment)
        {
            public float Left => Math.Min(segment.StartJoint.X, segment.EndJoint.X);

            public float Top => Math.Min(segment.StartJoint.Y, segment.EndJoint.Y);

            public float Right => Math.Max(segment.StartJoint.X, segment.EndJoint.X);

            public float Bottom => Math.Max(segment.StartJoint.Y, segment.EndJoint.Y);
        }

        extension(WireComment comment)
        {
            /// <summary>Whether the comment is shown collapsed (its text as a tool tip).</summary>
            public bool Collapsed => false;

            public void HandleWireParentChange()
            {
            }
        }

        extension(WireComment)
        {
            public static PropertySymbol TextPropertySymbol => null;
        }

        extension(ITransactionManager transactionManager)
        {
            public IInteractiveTransactionOwner InteractiveTransactionOwner => null;

            public IActiveTransaction BeginInteractiveTransaction(string name, IInteractiveTransactionOwner owner) => transactionManager.BeginTransaction(name);

            public void EndInteractiveTransaction(IInteractiveTransactionOwner owner, bool cancel)
            {
            }

            public IActiveTransaction BeginTransactionIfNecessary(string name, TransactionPurpose purpose) => transactionManager.BeginTransaction(name, purpose);
        }
    }
}

namespace NationalInstruments.Core
{
    public static class GeometryExtensions
    {
        extension(SMPoint)
        {
            public static SMPoint InvalidSMPoint => new SMPoint(float.NaN, float.NaN);
        }

        extension(SMRect rect)
        {
            public float X => rect.Left;

            public float Y => rect.Top;
        }

        extension(Rect rect)
        {
            /// <summary>The rectangle grown by the given amounts on each side.</summary>
            public Rect Inflated(double width, double height) => Rect.Inflate(rect, width, height);
        }
    }
}

namespace NationalInstruments.Core.IO
{
    public static class PathExtensions
    {
        extension(LongPath)
        {
            public static string GetTempPath() => Path.GetTempPath();

            public static string ChangeExtension(string path, string extension) => Path.ChangeExtension(path, extension);

            public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);

            public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);
        }

        extension(LongPathFile)
        {
            public static bool Exists(string path) => File.Exists(path);
        }
    }
}

namespace NationalInstruments.Compiler
{
    public static class EnvoyCompilerExtensions
    {
        extension(Envoy envoy)
        {
            public CompilerService GetCompilerService() => envoy.QueryService<CompilerService>().FirstOrDefault();

            public ExtendedQualifiedName CreateExtendedQualifiedName() => ExtendedQualifiedNameHelper.CreateExtendedQualifiedName(envoy);
        }
    }
}

namespace NationalInstruments
{
    public static class CollectionExtensions
    {
        public static bool HasMoreThan<T>(this IEnumerable<T> items, int count) => items.Skip(count).Any();

        public static void RemoveWhere<T>(this ICollection<T> items, Func<T, bool> match)
        {
            foreach (var item in items.Where(match).ToList())
            {
                items.Remove(item);
            }
        }
    }
}
