using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using EasySlots.Helpers;

namespace EasySlots.SlotGame
{
    /// <summary>
    /// Five reels of three visible symbols over the machine grid. Tick has to be called each frame
    /// for the reels to turn, stop and pay.
    /// </summary>
    class SlotMachine
    {
        public const int ReelCount = 5;
        public const int RowCount = 3;
        public const int MaxBet = 100;
        public const int MaxLines = 25;
        const double HoldInterval = 0.2;
        const double FirstStop = 1.0;
        const double StopInterval = 0.25;
        const double ReelSpeed = 20;

        public EventHandler<int> OnSpinComplete;

        /// <summary>
        /// Rows of each payline from the leftmost reel to the rightmost; 0 is the top row.
        /// </summary>
        public static readonly int[][] PayLines = {
            new[] {1,1,1,1,1}, new[] {0,0,0,0,0}, new[] {2,2,2,2,2}, new[] {0,1,2,1,0}, new[] {2,1,0,1,2},
            new[] {0,0,1,2,2}, new[] {2,2,1,0,0}, new[] {1,0,0,0,1}, new[] {1,2,2,2,1}, new[] {1,0,1,2,1},
            new[] {1,2,1,0,1}, new[] {0,1,0,1,0}, new[] {2,1,2,1,2}, new[] {0,1,1,1,0}, new[] {2,1,1,1,2},
            new[] {1,1,0,1,1}, new[] {1,1,2,1,1}, new[] {0,0,2,0,0}, new[] {2,2,0,2,2}, new[] {0,2,2,2,0},
            new[] {2,0,0,0,2}, new[] {1,0,2,0,1}, new[] {1,2,0,2,1}, new[] {0,2,0,2,0}, new[] {2,0,2,0,2},
        };

        /// <summary>
        /// The multiple of Bet a line pays for three, four and five of a symbol.
        /// </summary>
        public static readonly Dictionary<Slot, int[]> PayTable = new Dictionary<Slot, int[]> {
            { Slot.Wild, new[] {50, 200, 1000} },
            { Slot.Ace, new[] {20, 50, 250} },
            { Slot.King, new[] {15, 40, 200} },
            { Slot.Queen, new[] {10, 25, 125} },
            { Slot.Jack, new[] {10, 20, 100} },
            { Slot.Ten, new[] {5, 15, 75} },
            { Slot.Nine, new[] {5, 10, 50} },
        };

        static readonly Slot[] Strip = {
            Slot.Nine, Slot.Ten, Slot.Jack, Slot.Nine, Slot.Queen, Slot.Ten, Slot.King, Slot.Nine, Slot.Ace, Slot.Jack,
            Slot.Ten, Slot.Wild, Slot.Queen, Slot.Nine, Slot.Jack, Slot.King, Slot.Ten, Slot.Ace, Slot.Queen, Slot.Jack,
        };

        readonly Random random = new Random();
        readonly SlotSprite[,] symbols = new SlotSprite[ReelCount, RowCount];
        readonly Dictionary<Slot, CCTexture2D> images;
        readonly double[] reelPositions = new double[ReelCount];
        readonly int[] stops = new int[ReelCount];
        int bet = 20, lines = MaxLines;
        double spinTime, holdTime;
        Action held;

        public bool IsSpinning { get; private set; }

        public int Bet
        {
            get { return bet; }
            set { bet = Math.Max(1, Math.Min(MaxBet, value)); }
        }

        public int Lines
        {
            get { return lines; }
            set { lines = Math.Max(1, Math.Min(MaxLines, value)); }
        }

        public int TotalBet => Bet * Lines;

        public SlotMachine(CCNode reels)
        {
            images = PayTable.Keys.ToDictionary(slot => slot, slot => ResourceManager.LoadBitmap(SlotTheme.CurrentTheme[slot]));
            // The grid is centred at 50,50 and spans 72.7 by 75 units.
            float width = 72.7f / ReelCount, height = 75f / RowCount;
            for (int reel = 0; reel < ReelCount; reel++)
            {
                reelPositions[reel] = random.Next(Strip.Length);
                for (int row = 0; row < RowCount; row++)
                {
                    symbols[reel, row] = new SlotSprite
                    {
                        Image = images[SymbolAt(reel, row)],
                        Position = new CCPoint(50f - 72.7f / 2 + width * (reel + 0.5f), 50f + height * (1 - row)),
                        Size = new CCSize(width * 0.9f, height * 0.9f),
                        Layer = reels
                    };
                    symbols[reel, row].Init();
                }
            }
        }

        Slot SymbolAt(int reel, int row) => Strip[((int)reelPositions[reel] + row) % Strip.Length];

        /// <summary>
        /// The symbols a payline shows, leftmost reel first.
        /// </summary>
        public Slot[] LineSymbols(int line) => Enumerable.Range(0, ReelCount).Select(reel => SymbolAt(reel, PayLines[line][reel])).ToArray();

        /// <summary>
        /// True steps once and holds, stepping again every HoldInterval in Tick; false ends the hold.
        /// </summary>
        void Hold(bool pressed, Action step)
        {
            held = pressed ? step : null;
            holdTime = 0;
            held?.Invoke();
        }

        public void AddBet(bool pressed) => Hold(pressed, () => Bet++);
        public void RemoveBet(bool pressed) => Hold(pressed, () => Bet--);
        public void AddLines(bool pressed) => Hold(pressed, () => Lines++);
        public void RemoveLines(bool pressed) => Hold(pressed, () => Lines--);

        public void SpinMachine()
        {
            if (IsSpinning) return;
            Settings.Cash -= TotalBet;
            for (int reel = 0; reel < ReelCount; reel++)
            {
                stops[reel] = random.Next(Strip.Length);
            }
            spinTime = 0;
            IsSpinning = true;
        }

        public void Tick(double ElapsedTime)
        {
            if (held != null)
            {
                holdTime += ElapsedTime;
                if (holdTime >= HoldInterval)
                {
                    holdTime -= HoldInterval;
                    held();
                }
            }

            if (!IsSpinning) return;
            spinTime += ElapsedTime;
            // The reels stop left to right, the last about two seconds after the spin starts.
            for (int reel = 0; reel < ReelCount; reel++)
            {
                reelPositions[reel] = spinTime < FirstStop + StopInterval * reel
                    ? (reelPositions[reel] + ReelSpeed * ElapsedTime) % Strip.Length
                    : stops[reel];
                for (int row = 0; row < RowCount; row++)
                {
                    symbols[reel, row].Image = images[SymbolAt(reel, row)];
                }
            }

            if (spinTime >= FirstStop + StopInterval * (ReelCount - 1))
            {
                IsSpinning = false;
                int win = Enumerable.Range(0, Lines).Sum(line => Pay(CheckLine(line, LineSymbols(line))));
                OnSpinComplete?.Invoke(this, win);
            }
        }

        /// <summary>
        /// Matches symbols from the leftmost reel: the first symbol that is not Wild sets the win
        /// type, and a Wild stands in for it. Three or more in a row win.
        /// </summary>
        public static SlotWin CheckLine(int lineNumber, Slot[] line)
        {
            var win = new SlotWin { WinType = line.FirstOrDefault(symbol => symbol != Slot.Wild, Slot.Wild) };
            while (win.WinCount < line.Length && (line[win.WinCount] == win.WinType || line[win.WinCount] == Slot.Wild))
            {
                if (line[win.WinCount] == Slot.Wild) win.WildCount++;
                win.WinCount++;
            }
            win.didWin = win.WinCount >= 3;
            if (win.didWin) win.LineNumber = lineNumber;
            return win;
        }

        public int Pay(SlotWin win) => win.didWin ? Bet * PayTable[win.WinType][win.WinCount - 3] : 0;
    }
}
