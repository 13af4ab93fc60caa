/*
 * Stores a position in a nested matrix of up to four levels by packing the 1-based level values
 * into one long, with 10000 per level and the first level most significant. Level lengths give the
 * size of each level. With them, Position turns the values into a 1-based row-major ordinal and
 * FullLength gives the total number of positions. MatrixList builds every combination for a set of
 * lengths by generating strings such as "1-2" and parsing them, or derives the lengths from a
 * roster question first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Torrira.Business.Questionnaire;

namespace Torrira.Business.Questionnaire {
    public class MatrixIndex {

        /// <summary>
        /// Each level takes four decimal digits of Value, so a level value must stay below 10000 to
        /// keep its slot.
        /// </summary>
        const int LevelMaxValue = 10000;
        const int MaxLevelCount = 4;
        const char StringSperator = '-';

        public long Value { get; private set; }

        /// <summary>
        /// Currently maxed at 4
        /// </summary>
        public int LevelCount { get { return levelLengths.Count; } }
        Dictionary<int, int> levelLengths = new Dictionary<int, int>();

        /// <summary>
        /// Without lengths, the level count is the number of base-10000 digits in the value. For
        /// example, 20003 loops twice (20003, then 2), giving two levels that read back as 2-3. A
        /// value of 0 gives no levels.
        /// </summary>
        public MatrixIndex(long _value, int[] _levelLengths = null) {
            Value = _value;
            if (_levelLengths == null || _levelLengths.Length == 0) {
                int level = 1;
                while (_value > 0) {
                    levelLengths.Add(level, 0);//Can add 0, because level length doesn't matter for this constructor
                    level += 1;
                    _value = _value / LevelMaxValue;
                }
            } else {
                SetLevelLengths(_levelLengths);
            }
        }

        public MatrixIndex(string _value, int[] _levelLengths = null)
        {
            long longVal = 0;
            // A string that parses as a long is taken as an already packed value. Its level count
            // comes only from _levelLengths, so with none given it has no levels.
            if (long.TryParse(_value, out longVal))
            {
                Value = longVal;
                SetLevelLengths(_levelLengths);
            }
            else
            {
                // For example, "2-3" gives [2,3]. Any part that is not an integer throws, and so
                // does a 0.
                int[] _levelValues = Array.ConvertAll(_value.Split(StringSperator), (input) => {
                    int val = 0;
                    if (!int.TryParse(input, out val))
                        throw new Exception("Level values must be integers");
                    if (val == 0)
                        throw new ArgumentOutOfRangeException("Level values must be greater than 0");
                    return val;
                });

                // Lengths must be set before values, because SetLevelValue only rebuilds levels up
                // to LevelCount. With no lengths, every value is dropped and Value stays 0.
                SetLevelLengths(_levelLengths);
                SetLevelValues(_levelValues);
                // With lengths [2,3], "2-4" gives position 1+1*3+3*1=7, which is over the full
                // length of 6, so it throws.
                if (Position > FullLength)
                {
                    throw new Exception("Your value is greater than the full length");
                }
            }
        }

        public MatrixIndex(int[] _levelValues, int[] _levelLengths = null) {
            SetLevelLengths(_levelLengths);
            SetLevelValues(_levelValues);
        }

        /// <summary>
        /// Levels are set one at a time in order. Each call repacks Value from the values already
        /// stored plus the new one.
        /// </summary>
        private void SetLevelValues(int[] _levelValues) {
            for (int i = 0; i < _levelValues.Length; i++) {
                SetLevelValue(i + 1, _levelValues[i]);
            }
        }

        private void SetLevelLengths(int[] _levelLengths) {
            if (_levelLengths != null && _levelLengths.Length > 0) {
                for (int i = 0; i < _levelLengths.Length; i++) {
                    levelLengths.Add(i + 1, _levelLengths[i]);
                }
            }
        }

        public int GetLevelLength(int level) {
            // A level with no known length reads as 0.
            return levelLengths.ContainsKey(level) ? levelLengths[level] : 0;
        }

        /// <summary>
        /// Will only be valid if all levels have a known level length
        /// </summary>
        public int FullLength {
            get {
                if (levelLengths.Count < LevelCount) {
                    throw new Exception("All level lengths must be known to calculate current Full Length. You must call SetLevelLength on each level to feed them.");
                }
                // The product of all level lengths, e.g. [2,3,4] gives 24. With no levels the
                // result is 1.
                int _fullLength = 1;
                foreach (int _levelLength in levelLengths.Values) {
                    _fullLength *= _levelLength;
                }
                return _fullLength;
            }
        }

        /// <summary>
        /// States whether this MatrixIndex has the highest level values for its levels
        /// </summary>
        public bool IsLast {
            get {
                // With lengths [2,3], 2-3 gives Position 6, which equals FullLength 6, so it is
                // the last position.
                return (Position == FullLength);
            }
        }

        public int Position {
            get {
                if (levelLengths.Count < LevelCount) {
                    throw new Exception("All level lengths must be known to calculate current position. You must call SetLevelLength on each level to feed them.");
                }
                // Works in row-major order: each level's value minus 1 is multiplied by the
                // product of the lengths of all deeper levels. For lengths [2,3,4] and 2-1-3 that
                // gives 1+1*12+0*4+2*1=15.
                int position = 1;
                for (int i = 1; i <= LevelCount; i++) {
                    int _levelLengthMultiple = 1;
                    for (int j = i + 1; j <= LevelCount; j++) {
                        _levelLengthMultiple = _levelLengthMultiple * GetLevelLength(j);
                    }
                    int _levelAddToPosition = GetLevelValue(i) - 1;
                    position += (_levelAddToPosition * _levelLengthMultiple);
                }
                return position;
            }
        }

        public int GetLevelValue(int _level) {
            if (_level <= 0) {
                throw new Exception("Levels are 1-based. Received 0 as level");
            } else if (_level > LevelCount) {
                return 0;
            }
            // Drops the digits of the deeper levels, then keeps the lowest base-10000 digit. For
            // 20003 with two levels, level 1 gives 2 and level 2 gives 3. A level above LevelCount
            // returns 0.
            return Convert.ToInt32(ShiftRightToLevel(_level, Value) % LevelMaxValue);
        }

        public void SetLevelValue(int level, int value) {
            if (level <= 0) {
                throw new Exception("Levels are 1-based. Received 0 as level");
            }
            // Levels above MaxLevelCount throw. A level that is within four but above LevelCount
            // is silently ignored, because the loop below never reaches it.
            if (level > MaxLevelCount) {
                throw new Exception("Level cannot be higher than " + MaxLevelCount.ToString());
            }
            long _newValue = 0;
            for (int _level = 1; _level <= LevelCount; _level++) {
                if (_level == level) {
                    // Every level is repacked by shifting it into its slot, so a value of 10000 or
                    // more would spill into the level above.
                    _newValue = _newValue + ShiftLeftToLevel(level, value);
                } else {
                    _newValue = _newValue + ShiftLeftToLevel(_level, GetLevelValue(_level));
                }
            }
            Value = _newValue;
        }

        public override string ToString() {
            return ToString(StringSperator.ToString());
        }

        public string ToString(string _seperator, bool _seperatorPrecedesValue = false) {
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= LevelCount; i++) {
                // With _seperatorPrecedesValue true, the separator also comes first, e.g. "_2_3"
                // instead of "2_3".
                if (_seperatorPrecedesValue || i > 1) {
                    sb.Append(_seperator);
                }
                sb.Append(GetLevelValue(i).ToString());
            }
            return sb.ToString();
        }

        private long ShiftRightToLevel(int level, long value) {
            if (level == LevelCount) {
                return value;
            }
            // The divisor is 10000 raised to the number of deeper levels. The division is done in
            // double and floored, and the level above LevelCount is passed through unshifted.
            double _shiftSize = Math.Pow(LevelMaxValue, (LevelCount - level));
            return Convert.ToInt64(Math.Floor((double)(value / _shiftSize)));
        }

        private long ShiftLeftToLevel(int level, long value) {
            double _shiftSize = Math.Pow(LevelMaxValue, (LevelCount - level));
            // Multiplies by 10000 raised to the number of deeper levels. For example, value 2 at
            // level 1 of 2 becomes 20000.
            return Convert.ToInt64(value * _shiftSize);
        }

    }

    public class MatrixList : System.Collections.IEnumerable {
        private readonly List<MatrixIndex> list = new List<MatrixIndex>();

        public MatrixList(int[] _levelLengths) {
            Init(_levelLengths);
        }

        private void Init(int[] _levelLengths) {
            GenerateMatrixes(1, _levelLengths);
        }

        /// <summary>
        /// Builds the strings depth-first, so lengths [2,2] yield 1-1, 1-2, 2-1, 2-2. List index i
        /// therefore holds the entry whose Position is i+1.
        /// </summary>
        private void GenerateMatrixes(int _level, int[] _levelLengths, string _baseMatrixValue = "") {
            for (int i = 1; i <= _levelLengths[_level - 1]; i++) {
                string _curMatrixValue = _baseMatrixValue +
                    (string.IsNullOrEmpty(_baseMatrixValue) ? "" : "-") +
                    i.ToString();
                if (_level < _levelLengths.Length) {
                    GenerateMatrixes(_level + 1, _levelLengths, _curMatrixValue);
                } else {
                    // Each complete string is parsed with the full lengths array, so every entry
                    // can compute Position and FullLength.
                    list.Add(new MatrixIndex(_curMatrixValue, _levelLengths));
                }
            }
        }

        public int Count {
            get {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets the MatrixIndex at the given 0-based Index
        /// </summary>
        public MatrixIndex this[int _index] {
            get {
                return list[_index];
            }
            private set {
                list[_index] = value;
            }
        }

        public System.Collections.IEnumerator GetEnumerator() {
            // Boxes the list's struct enumerator so it can be returned through the non-generic
            // interface.
            return (IEnumerator<MatrixIndex>)list.GetEnumerator();
        }

        public MatrixList(Data.DBQuestion _rosterQuestion) {

            List<int> levelLengths = new List<int>();

            GenerateLevelLengths(_rosterQuestion, 1, levelLengths);

            Init(levelLengths.ToArray());
        }

        private void GenerateLevelLengths(Data.DBQuestion _rosterQuestion, int _level, List<int> _levelLengths) {
            // A length of 0 or less is treated as 1, so every level contributes at least one
            // position. Level 1 is always added, even when the question reports fewer levels.
            int curLevelLength = _rosterQuestion.GetMatrixLength(_level);
            if (curLevelLength <= 0) {
                curLevelLength = 1;
            }
            _levelLengths.Add(curLevelLength);
            if (_level < _rosterQuestion.LevelCount) {
                GenerateLevelLengths(_rosterQuestion, _level + 1, _levelLengths);
            }
        }
    }
}
