// Stand-in for the unserved SvcSystems.UI.Terminal package: only the members SollaTro's SSH tab calls.
// TerminalControlModel is a small VT100/xterm screen: it takes the remote output (Feed), keeps a cell
// grid with a cursor and a scrollback, and raises UserInput / SizeChanged for the session to send on.
// Handled: printable text (UTF-8), CR, LF, BS, TAB, BEL, CSI cursor moves (A B C D E F G H d f),
// erase (J K), insert/delete (@ P L M X), scroll region (r) and alternate screen (?1049); SGR and
// other modes are read and skipped, OSC titles are skipped.
using System.Text;

namespace SvcSystems.UI.Terminal;

public sealed class TerminalOptions
{
    public int Cols { get; set; } = 80;
    public int Rows { get; set; } = 24;
    public int Scrollback { get; set; } = 1000;
    public bool ReflowOnResize { get; set; }
    public string TermName { get; set; } = "xterm";
}

public sealed class TerminalUserInputEventArgs(ReadOnlyMemory<byte> data) : EventArgs
{
    public ReadOnlyMemory<byte> Data { get; } = data;
}

public sealed class TerminalSizeChangedEventArgs(int cols, int rows) : EventArgs
{
    public int Cols { get; } = cols;
    public int Rows { get; } = rows;
}

/// <summary>The screen: a grid of characters, the cursor, and the lines scrolled off the top.</summary>
public sealed class TerminalScreen
{
    internal char[][] Lines = [];
    internal readonly List<string> Scrollback = [];
    public int Cols { get; internal set; }
    public int Rows { get; internal set; }
    public int CursorX { get; internal set; }
    public int CursorY { get; internal set; }

    /// <summary>The visible rows as text, trailing blanks trimmed.</summary>
    public IEnumerable<string> VisibleLines => Lines.Select(l => new string(l).TrimEnd());
}

public sealed class TerminalControlModel
{
    private readonly TerminalOptions _options;
    private readonly Decoder _utf8 = Encoding.UTF8.GetDecoder();
    private readonly StringBuilder _sequence = new();
    private State _state;
    private int _top, _bottom;
    private char[][]? _savedMain;
    private (int X, int Y) _savedCursor;

    private enum State { Text, Escape, Csi, Osc, OscEscape, Charset }

    public TerminalControlModel(TerminalOptions options)
    {
        _options = options;
        Terminal = new TerminalScreen();
        Resize(Math.Max(1, options.Cols), Math.Max(1, options.Rows));
    }

    public TerminalScreen Terminal { get; }

    public event EventHandler<TerminalUserInputEventArgs>? UserInput;
    public event EventHandler<TerminalSizeChangedEventArgs>? SizeChanged;

    /// <summary>Raised after Feed or a resize changed the screen.</summary>
    public event EventHandler? Changed;

    public void Feed(string text)
    {
        foreach (var c in text) Put(c);
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Feed(byte[] data, int length)
    {
        var chars = new char[_utf8.GetCharCount(data, 0, length)];
        _utf8.GetChars(data, 0, length, chars, 0);
        foreach (var c in chars) Put(c);
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Sends what the user typed to whoever listens (the SSH session).</summary>
    public void SendInput(string text) => UserInput?.Invoke(this, new TerminalUserInputEventArgs(Encoding.UTF8.GetBytes(text)));

    public void Resize(int cols, int rows)
    {
        if (cols < 1 || rows < 1 || (cols == Terminal.Cols && rows == Terminal.Rows)) return;
        var old = Terminal.Lines;
        var lines = new char[rows][];
        // Keep the bottom of the old screen (where the cursor usually is).
        var shift = Math.Max(0, Math.Min(old.Length, Terminal.CursorY + 1) - rows);
        for (var y = 0; y < rows; y++)
        {
            lines[y] = Blank(cols);
            if (y + shift < old.Length)
                Array.Copy(old[y + shift], lines[y], Math.Min(cols, old[y + shift].Length));
        }
        Terminal.Lines = lines;
        Terminal.Cols = cols;
        Terminal.Rows = rows;
        Terminal.CursorY = Math.Clamp(Terminal.CursorY - shift, 0, rows - 1);
        Terminal.CursorX = Math.Clamp(Terminal.CursorX, 0, cols - 1);
        _top = 0;
        _bottom = rows - 1;
        SizeChanged?.Invoke(this, new TerminalSizeChangedEventArgs(cols, rows));
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private static char[] Blank(int cols) => Enumerable.Repeat(' ', cols).ToArray();

    private void Put(char c)
    {
        switch (_state)
        {
            case State.Text:
                Text(c);
                break;
            case State.Escape:
                _state = State.Text;
                if (c == '[') { _state = State.Csi; _sequence.Clear(); }
                else if (c == ']') _state = State.Osc;
                else if (c is '(' or ')' or '#') _state = State.Charset;
                else if (c == '7') _savedCursor = (Terminal.CursorX, Terminal.CursorY);
                else if (c == '8') (Terminal.CursorX, Terminal.CursorY) = _savedCursor;
                else if (c == 'M') ReverseIndex();
                else if (c is 'D' or 'E') { LineFeed(); if (c == 'E') Terminal.CursorX = 0; }
                break;
            case State.Charset:
                _state = State.Text;
                break;
            case State.Osc:
                if (c == '\a') _state = State.Text;
                else if (c == '\x1b') _state = State.OscEscape;
                break;
            case State.OscEscape:
                _state = c == '\\' ? State.Text : State.Osc;
                break;
            case State.Csi:
                if (c >= 0x40 && c <= 0x7e)
                {
                    _state = State.Text;
                    Csi(c, _sequence.ToString());
                }
                else _sequence.Append(c);
                break;
        }
    }

    private void Text(char c)
    {
        var t = Terminal;
        switch (c)
        {
            case '\x1b': _state = State.Escape; return;
            case '\r': t.CursorX = 0; return;
            case '\n': case '\v': case '\f': LineFeed(); return;
            case '\b': t.CursorX = Math.Max(0, t.CursorX - 1); return;
            case '\t': t.CursorX = Math.Min(t.Cols - 1, (t.CursorX / 8 + 1) * 8); return;
            case '\a': return;
        }
        if (c < ' ') return;
        if (t.CursorX >= t.Cols)
        {
            t.CursorX = 0;
            LineFeed();
        }
        t.Lines[t.CursorY][t.CursorX++] = c;
    }

    private void LineFeed()
    {
        var t = Terminal;
        if (t.CursorY == _bottom) ScrollUp(1);
        else if (t.CursorY < t.Rows - 1) t.CursorY++;
    }

    private void ReverseIndex()
    {
        if (Terminal.CursorY == _top) ScrollDown(1);
        else if (Terminal.CursorY > 0) Terminal.CursorY--;
    }

    private void ScrollUp(int n)
    {
        var t = Terminal;
        for (var i = 0; i < n; i++)
        {
            if (_top == 0 && _savedMain is null)
            {
                t.Scrollback.Add(new string(t.Lines[0]).TrimEnd());
                if (t.Scrollback.Count > _options.Scrollback) t.Scrollback.RemoveAt(0);
            }
            for (var y = _top; y < _bottom; y++) t.Lines[y] = t.Lines[y + 1];
            t.Lines[_bottom] = Blank(t.Cols);
        }
    }

    private void ScrollDown(int n)
    {
        var t = Terminal;
        for (var i = 0; i < n; i++)
        {
            for (var y = _bottom; y > _top; y--) t.Lines[y] = t.Lines[y - 1];
            t.Lines[_top] = Blank(t.Cols);
        }
    }

    private void Csi(char final, string args)
    {
        var t = Terminal;
        var priv = args.StartsWith('?');
        var parts = args.TrimStart('?', '>', '=').Split(';');
        int Arg(int i, int fallback) => i < parts.Length && int.TryParse(parts[i], out var v) && v > 0 ? v : fallback;
        var n = Arg(0, 1);
        switch (final)
        {
            case 'A': t.CursorY = Math.Max(0, t.CursorY - n); break;
            case 'B': t.CursorY = Math.Min(t.Rows - 1, t.CursorY + n); break;
            case 'C': t.CursorX = Math.Min(t.Cols - 1, t.CursorX + n); break;
            case 'D': t.CursorX = Math.Max(0, Math.Min(t.CursorX, t.Cols - 1) - n); break;
            case 'E': t.CursorY = Math.Min(t.Rows - 1, t.CursorY + n); t.CursorX = 0; break;
            case 'F': t.CursorY = Math.Max(0, t.CursorY - n); t.CursorX = 0; break;
            case 'G': t.CursorX = Math.Clamp(n - 1, 0, t.Cols - 1); break;
            case 'd': t.CursorY = Math.Clamp(n - 1, 0, t.Rows - 1); break;
            case 'H': case 'f':
                t.CursorY = Math.Clamp(Arg(0, 1) - 1, 0, t.Rows - 1);
                t.CursorX = Math.Clamp(Arg(1, 1) - 1, 0, t.Cols - 1);
                break;
            case 'J': Erase(args == "" ? 0 : Arg(0, 0), line: false); break;
            case 'K': Erase(args == "" ? 0 : Arg(0, 0), line: true); break;
            case 'X': for (var x = t.CursorX; x < Math.Min(t.Cols, t.CursorX + n); x++) t.Lines[t.CursorY][x] = ' '; break;
            case '@': Shift(t.Lines[t.CursorY], t.CursorX, n); break;
            case 'P': Shift(t.Lines[t.CursorY], t.CursorX, -n); break;
            case 'L': if (t.CursorY >= _top && t.CursorY <= _bottom) { var top = _top; _top = t.CursorY; ScrollDown(n); _top = top; } break;
            case 'M': if (t.CursorY >= _top && t.CursorY <= _bottom) { var top = _top; _top = t.CursorY; ScrollUp(n); _top = top; } break;
            case 'r':
                _top = Math.Clamp(Arg(0, 1) - 1, 0, t.Rows - 1);
                _bottom = Math.Clamp(Arg(1, t.Rows) - 1, _top, t.Rows - 1);
                t.CursorX = t.CursorY = 0;
                break;
            case 'h' when priv && parts.Contains("1049"):
                _savedMain = t.Lines.Select(l => (char[])l.Clone()).ToArray();
                _savedCursor = (t.CursorX, t.CursorY);
                Erase(2, line: false);
                break;
            case 'l' when priv && parts.Contains("1049") && _savedMain is not null:
                t.Lines = _savedMain;
                _savedMain = null;
                (t.CursorX, t.CursorY) = _savedCursor;
                break;
            case 'n' when n == 6:
                SendInput($"\x1b[{t.CursorY + 1};{t.CursorX + 1}R");
                break;
        }
    }

    private static void Shift(char[] line, int at, int by)
    {
        var copy = (char[])line.Clone();
        for (var x = at; x < line.Length; x++)
        {
            var from = x - by;
            line[x] = from >= at && from < line.Length ? copy[from] : ' ';
        }
    }

    private void Erase(int mode, bool line)
    {
        var t = Terminal;
        var row = t.Lines[t.CursorY];
        var x0 = mode == 0 ? Math.Min(t.CursorX, t.Cols) : 0;
        var x1 = mode == 1 ? Math.Min(t.CursorX + 1, t.Cols) : t.Cols;
        Array.Fill(row, ' ', x0, x1 - x0);
        if (line) return;
        if (mode is 0 or 2 or 3) for (var y = mode == 0 ? t.CursorY + 1 : 0; y < t.Rows; y++) if (mode != 0 || y > t.CursorY) Array.Fill(t.Lines[y], ' ');
        if (mode is 1 or 2 or 3) for (var y = 0; y < (mode == 1 ? t.CursorY : t.Rows); y++) Array.Fill(t.Lines[y], ' ');
    }
}
