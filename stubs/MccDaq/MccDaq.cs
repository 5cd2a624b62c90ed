// Stand-in for Measurement Computing's Universal Library for .NET (MccDaq), which no registry
// serves: only the members the project calls. It finds no board: every call on a board number that
// no test has given (SimulatedBoards.Add) returns ErrorInfo BadBoard, as the library reports errors
// through the ErrorInfo each call returns. A simulated board holds its channel voltages, its A/D and
// D/A resolutions and ranges; AIn converts the voltage to counts, AOut stores the voltage.
using System;
using System.Collections.Generic;

namespace MccDaq
{
	public enum Range
	{
		Bip10Volts,
		Bip5Volts,
		Bip1Volts,
		Uni10Volts,
		Uni5Volts
	}

	public enum TriggerType
	{
		TrigPosEdge,
		TrigNegEdge
	}

	public class ErrorInfo
	{
		public enum ErrorCode
		{
			NoErrors = 0,
			BadBoard,
			BadAdChan,
			BadDaChan,
			BadRange,
			BadResolution
		}

		private static readonly Dictionary<ErrorCode, string> _messages = new Dictionary<ErrorCode, string>
		{
			{ ErrorCode.NoErrors, "No error has occurred." },
			{ ErrorCode.BadBoard, "Invalid board number." },
			{ ErrorCode.BadAdChan, "Invalid A/D channel number." },
			{ ErrorCode.BadDaChan, "Invalid D/A channel number." },
			{ ErrorCode.BadRange, "Invalid range." },
			{ ErrorCode.BadResolution, "Function does not support the resolution of this board." }
		};

		public ErrorInfo(ErrorCode value)
		{
			Value = value;
		}

		public ErrorCode Value { get; private set; }

		public string Message { get { return _messages[Value]; } }
	}

	/// <summary>A simulated board: analog input and output channels with their resolution and range.</summary>
	public class SimulatedBoard
	{
		public SimulatedBoard(int adChannels, int adResolution, Range adRange, int daChannels, int daResolution, Range daRange)
		{
			AdVolts = new double[adChannels];
			AdResolution = adResolution;
			AdRange = adRange;
			DaVolts = new double[daChannels];
			DaResolution = daResolution;
			DaRange = daRange;
		}

		public double[] AdVolts { get; private set; }
		public int AdResolution { get; private set; }
		public Range AdRange { get; private set; }
		public double[] DaVolts { get; private set; }
		public int DaResolution { get; private set; }
		public Range DaRange { get; private set; }
		public TriggerType Trigger { get; set; }
	}

	/// <summary>The boards installed on this machine: none until a test adds one.</summary>
	public static class SimulatedBoards
	{
		private static readonly Dictionary<int, SimulatedBoard> _boards = new Dictionary<int, SimulatedBoard>();

		public static void Add(int boardNum, SimulatedBoard board) { lock (_boards) _boards[boardNum] = board; }
		public static void Remove(int boardNum) { lock (_boards) _boards.Remove(boardNum); }

		internal static SimulatedBoard Find(int boardNum)
		{
			lock (_boards) return _boards.TryGetValue(boardNum, out var board) ? board : null;
		}
	}

	/// <summary>The board's configuration, as far as the analog channel search reads it.</summary>
	public class BoardConfig
	{
		private readonly int _boardNum;

		internal BoardConfig(int boardNum)
		{
			_boardNum = boardNum;
		}

		public ErrorInfo GetNumAdChans(out int count) { return Get(b => b.AdVolts.Length, out count); }
		public ErrorInfo GetNumDaChans(out int count) { return Get(b => b.DaVolts.Length, out count); }
		public ErrorInfo GetAdResolution(out int bits) { return Get(b => b.AdResolution, out bits); }
		public ErrorInfo GetDaResolution(out int bits) { return Get(b => b.DaResolution, out bits); }
		public ErrorInfo GetAdRange(out Range range) { return Get(b => b.AdRange, out range); }
		public ErrorInfo GetDaRange(out Range range) { return Get(b => b.DaRange, out range); }
		public ErrorInfo GetTrigType(out TriggerType trigger) { return Get(b => b.Trigger, out trigger); }

		private ErrorInfo Get<T>(Func<SimulatedBoard, T> read, out T value)
		{
			var board = SimulatedBoards.Find(_boardNum);
			value = board == null ? default(T) : read(board);
			return new ErrorInfo(board == null ? ErrorInfo.ErrorCode.BadBoard : ErrorInfo.ErrorCode.NoErrors);
		}
	}

	public class MccBoard
	{
		public MccBoard(int boardNum)
		{
			BoardNum = boardNum;
			BoardConfig = new BoardConfig(boardNum);
		}

		public int BoardNum { get; private set; }

		public BoardConfig BoardConfig { get; private set; }

		public ErrorInfo AIn(int channel, Range range, out ushort dataValue)
		{
			uint counts;
			var result = Read(channel, range, 16, out counts);
			dataValue = (ushort)counts;
			return result;
		}

		/// <summary>
		/// The options argument is ignored in this stub.
		/// </summary>
		public ErrorInfo AIn32(int channel, Range range, out uint dataValue, int options)
		{
			return Read(channel, range, 32, out dataValue);
		}

		public ErrorInfo ToEngUnits(Range range, ushort dataValue, out float engUnits)
		{
			double volts;
			var result = ToVolts(range, dataValue, 16, out volts);
			engUnits = (float)volts;
			return result;
		}

		public ErrorInfo ToEngUnits32(Range range, uint dataValue, out double engUnits)
		{
			return ToVolts(range, dataValue, 32, out engUnits);
		}

		public ErrorInfo FromEngUnits(Range range, float engUnits, out ushort dataValue)
		{
			dataValue = 0;
			var board = SimulatedBoards.Find(BoardNum);
			if (board == null)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadBoard);
			dataValue = (ushort)ToCounts(range, engUnits, Math.Min(16, board.DaResolution));
			return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
		}

		public ErrorInfo AOut(int channel, Range range, ushort dataValue)
		{
			var board = SimulatedBoards.Find(BoardNum);
			if (board == null)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadBoard);
			if (channel < 0 || channel >= board.DaVolts.Length)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadDaChan);
			if (range != board.DaRange)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadRange);
			board.DaVolts[channel] = FromCounts(range, dataValue, Math.Min(16, board.DaResolution));
			return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
		}

		/// <summary>Samples a channel; a 16-bit call cannot carry the counts of a wider converter.</summary>
		private ErrorInfo Read(int channel, Range range, int callBits, out uint counts)
		{
			counts = 0;
			var board = SimulatedBoards.Find(BoardNum);
			if (board == null)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadBoard);
			if (channel < 0 || channel >= board.AdVolts.Length)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadAdChan);
			if (range != board.AdRange)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadRange);
			if (board.AdResolution > callBits)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadResolution);
			counts = ToCounts(range, board.AdVolts[channel], board.AdResolution);
			return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
		}

		private ErrorInfo ToVolts(Range range, uint counts, int callBits, out double volts)
		{
			volts = 0;
			var board = SimulatedBoards.Find(BoardNum);
			if (board == null)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadBoard);
			if (board.AdResolution > callBits)
				return new ErrorInfo(ErrorInfo.ErrorCode.BadResolution);
			volts = FromCounts(range, counts, board.AdResolution);
			return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
		}

		private static uint ToCounts(Range range, double volts, int bits)
		{
			double low, high;
			Limits(range, out low, out high);
			double fullScale = Math.Pow(2, bits) - 1;
			double counts = Math.Round((volts - low) / (high - low) * fullScale);
			return (uint)Math.Max(0, Math.Min(fullScale, counts));
		}

		private static double FromCounts(Range range, uint counts, int bits)
		{
			double low, high;
			Limits(range, out low, out high);
			return low + counts / (Math.Pow(2, bits) - 1) * (high - low);
		}

		private static void Limits(Range range, out double low, out double high)
		{
			switch (range)
			{
				case Range.Bip10Volts: low = -10; high = 10; break;
				case Range.Bip5Volts: low = -5; high = 5; break;
				case Range.Bip1Volts: low = -1; high = 1; break;
				case Range.Uni10Volts: low = 0; high = 10; break;
				default: low = 0; high = 5; break;
			}
		}
	}
}
