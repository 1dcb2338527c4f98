using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using InputNode = CALVAVO.Model.Property.InputNode;
using CALVAVO.ViewModel.Text;
using Symbol = CALVAVO.ViewModel.LL.LLElementVM.LadderElementType;

namespace CALVAVO.ViewModel.LL
{
    /// <summary>
    /// The rung of one safety output: the logic that drives it laid out as a ladder on a grid,
    /// the output last. The signals an input node takes are in series; an OR block puts its
    /// signals in parallel branches; NOT, NAND and NOR invert theirs (De Morgan: inverted series
    /// become parallel branches of inverted contacts and the other way round); any other block is
    /// a box after its signals.
    /// </summary>
    public class LLGridVM : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The input circuits with one channel, drawn as a single contact; the others are dual.
        /// </summary>
        private static readonly CircuitType[] _singleChannel = { CircuitType.OneC, CircuitType.OneCSsd, CircuitType.TransOneAStdHigh, CircuitType.TransOneAStdLow };

        private static readonly Dictionary<ElementType, Symbol> _boxes = new Dictionary<ElementType, Symbol>
        {
            { ElementType.XOR, Symbol.XORGate },
            { ElementType.DELAY, Symbol.DelayTimeLimit },
            { ElementType.OneShot, Symbol.TimedOnValue },
            { ElementType.LRT, Symbol.RSFlipFlop },
            { ElementType.Mutting, Symbol.BypassTimeLimit1 },
            { ElementType.MutingB, Symbol.BypassTimeLimit2 },
            { ElementType.E_Device, Symbol.BypassTimeLimit4 },
            { ElementType.TH, Symbol.PushButton },
            { ElementType.PressControl, Symbol.PressControl }
        };

        #endregion Fields

        #region Constructors

        public LLGridVM(SafetyOutput output)
        {
            Title = new StringTextVM(output.FullName);
            Part rung = Series(new[] { Group(Sources(output), false, false), new Part(new LLElementVM(Symbol.SafetyOutput, output)) });
            NumRows = Math.Max(rung.Height, 1);
            NumColumns = rung.Width;
            HeightList = Enumerable.Repeat(40, NumRows).ToList();
            Cells = rung.Cells.Select(c =>
            {
                var element = c.Item3 as LLElementVM;
                if (element == null)
                {
                    return new LLCellVM((LadderCellType)c.Item3, c.Item1, c.Item2);
                }
                element.Row = c.Item1;
                element.Column = c.Item2;
                return (ViewModelBase)element;
            }).ToList();
        }

        #endregion Constructors

        #region Properties

        public TextVM Title { get; private set; }

        public int NumRows { get; private set; }

        public int NumColumns { get; private set; }

        /// <summary>
        /// The height of each row's symbols, for LLDynamicGrid.
        /// </summary>
        public List<int> HeightList { get; private set; }

        /// <summary>
        /// The symbols (LLElementVM) and wire pieces (LLCellVM) of the rung.
        /// </summary>
        public IList<ViewModelBase> Cells { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The elements whose signals come into the element's first input node; none for an
        /// element without one (an input).
        /// </summary>
        internal static IEnumerable<Base> Sources(Base element)
        {
            InputNode node = element.Properties.OfType<InputNode>().FirstOrDefault();
            return node == null ? Enumerable.Empty<Base>() : node.Sources.Select(s => s.Node.Owner.Parent);
        }

        private static Part Build(Base element, bool inverted)
        {
            IEnumerable<Base> sources = Sources(element);
            Symbol box;
            switch (element.Type)
            {
                case ElementType.OR:
                    return Group(sources, true, inverted);
                case ElementType.NOR:
                    return Group(sources, true, !inverted);
                case ElementType.NAND:
                case ElementType.NOT:
                    return Group(sources, false, !inverted);
            }
            if (_boxes.TryGetValue(element.Type, out box))
            {
                // A block's output cannot be drawn inverted: the box stands as it is.
                return Series(new[] { Group(sources, true, false), new Part(new LLElementVM(box, element)) });
            }
            if (element.Properties.OfType<InputNode>().Any())
            {
                return Group(sources, false, inverted);
            }

            bool dual = element.Properties.Circuit != null && !_singleChannel.Contains(element.Properties.Circuit.Value);
            Symbol contact = dual ? (inverted ? Symbol.DualInvertedContact : Symbol.DualContact)
                                : (inverted ? Symbol.NormallyClosedContact : Symbol.NormallyOpenContact);
            return new Part(new LLElementVM(contact, element));
        }

        /// <summary>
        /// The sources in parallel branches or in series; inverting swaps the two.
        /// </summary>
        private static Part Group(IEnumerable<Base> sources, bool parallel, bool inverted)
        {
            List<Part> parts = sources.Select(s => Build(s, inverted)).ToList();
            return parallel != inverted && parts.Count > 1 ? Parallel(parts) : Series(parts);
        }

        private static Part Series(IEnumerable<Part> parts)
        {
            var series = new Part();
            foreach (Part part in parts)
            {
                series.Add(part, 0, series.Width);
                series.Width += part.Width;
                series.Height = Math.Max(series.Height, part.Height);
            }
            return series;
        }

        /// <summary>
        /// The branches one below the other between a column of junctions on each side; a branch
        /// narrower than the widest is carried on with horizontal wire.
        /// </summary>
        private static Part Parallel(List<Part> branches)
        {
            int width = branches.Max(b => b.Width);
            var parallel = new Part { Width = width + 2 };
            foreach (Part branch in branches)
            {
                int row = parallel.Height;
                bool first = row == 0, last = branch == branches[branches.Count - 1];
                parallel.Add(branch, row, 1);
                for (int column = branch.Width + 1; column <= width; column++)
                {
                    parallel.Cells.Add(Tuple.Create(row, column, (object)LadderCellType.Horizontal));
                }
                parallel.Cells.Add(Tuple.Create(row, 0, (object)(first ? LadderCellType.TopT : last ? LadderCellType.LeftElbow : LadderCellType.LeftT)));
                parallel.Cells.Add(Tuple.Create(row, width + 1, (object)(first ? LadderCellType.TopT : last ? LadderCellType.RightElbow : LadderCellType.RightT)));
                for (int below = 1; below < branch.Height && !last; below++)
                {
                    parallel.Cells.Add(Tuple.Create(row + below, 0, (object)LadderCellType.Vertical));
                    parallel.Cells.Add(Tuple.Create(row + below, width + 1, (object)LadderCellType.Vertical));
                }
                parallel.Height += Math.Max(branch.Height, 1);
            }
            return parallel;
        }

        #endregion Methods

        /// <summary>
        /// A piece of the rung: its size in cells and its cells (row, column, and an LLElementVM
        /// or a LadderCellType) from its top left corner.
        /// </summary>
        private sealed class Part
        {
            public readonly List<Tuple<int, int, object>> Cells = new List<Tuple<int, int, object>>();
            public int Width;
            public int Height;

            public Part()
            {
            }

            public Part(LLElementVM element)
            {
                Cells.Add(Tuple.Create(0, 0, (object)element));
                Width = Height = 1;
            }

            public void Add(Part part, int row, int column)
            {
                Cells.AddRange(part.Cells.Select(c => Tuple.Create(c.Item1 + row, c.Item2 + column, c.Item3)));
            }
        }
    }
}
