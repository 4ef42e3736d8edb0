// Stand-in for the kiosk's microcontroller board: a simulated board on one end of a serial line
// (a pseudo-terminal pair made by socat, see start.sh), speaking the line protocol of
// HardwareAccess.Services.MicroControllerService: one text command per line, answered by one line.
//   S0?          -> status JSON [id,[[0,bits],[0],[0],[0],[0,0,0,pageCounter,depthMm]]];
//                   bits 0-3 paper sensors, bits 8-10 presence sensors (inner, outer, emergency)
//   M{i}R={n}    -> motor i to destination n; M{i}U={0|1} -> motor i power; R0U={0|1} -> stapler
//   O (test), A (init board, motors home), B (reset page counter) -> K; anything else -> E
// Paper path: printed pages pass the page counter into the drum (paper sensor 2); with motors 2 and
// 3 both at Open the drum's sheets slide to the stapler (sensor 3); motor 4 to Open pushes the stack
// into the storage, which lowers the depth reading (distance to the top of the stack).
// Control lines (stdin or the --control file, appended to): print N | paper I N | presence I 0|1 |
// depth MM | jam 0|1. Printed pages also come from new PDFs in --print-dir (the CUPS-PDF queue).
using System.Text;
using System.Text.RegularExpressions;

const int Normal = 1, Open = 3; // MotorDestinations values as the server sends them

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: MicroControllerBoard DEVICE [--control FILE] [--print-dir DIR] [--depth MM]");
    return 1;
}

var gate = new object();
var sheets = new int[4];      // sheets at each paper sensor; sensor 2 is the drum, 3 the stapler
var presence = new int[3];
var motors = new int[5];
var pageCounter = 0;
var depthMm = 300;
var jam = false;
string? controlFile = null, printDir = null;
for (var a = 1; a + 1 < args.Length; a += 2)
{
    if (args[a] == "--control") controlFile = args[a + 1];
    else if (args[a] == "--print-dir") printDir = args[a + 1];
    else if (args[a] == "--depth") depthMm = int.Parse(args[a + 1]);
}

void Log(string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");

// Pages leave the printer one every half second, each counted and dropped into the drum.
void Print(int pages) => Task.Run(async () =>
{
    for (var p = 0; p < pages; p++)
    {
        await Task.Delay(500);
        lock (gate) { pageCounter++; sheets[2]++; Log($"page passed the counter: {pageCounter}"); }
    }
});

void Control(string line)
{
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        lock (gate)
        {
            switch (w)
            {
                case ["print", var n]: Print(int.Parse(n)); break;
                case ["paper", var i, var n]: sheets[int.Parse(i)] = int.Parse(n); break;
                case ["presence", var i, var v]: presence[int.Parse(i)] = int.Parse(v); break;
                case ["depth", var mm]: depthMm = int.Parse(mm); break;
                case ["jam", var v]: jam = v == "1"; break;
                case []: return;
                default: Log($"unknown control line: {line}"); return;
            }
        }
        Log($"control: {line}");
    }
    catch (Exception ex) when (ex is FormatException or OverflowException or IndexOutOfRangeException)
    {
        Log($"bad control line: {line}");
    }
}

string Answer(string command)
{
    lock (gate)
    {
        if (command == "S0?")
        {
            var bits = 0;
            for (var i = 0; i < 4; i++) if (sheets[i] != 0) bits |= 1 << i;
            for (var i = 0; i < 3; i++) if (presence[i] != 0) bits |= 1 << (i + 8);
            return $"[\"S0\",[[0,{bits}],[0],[0],[0],[0,0,0,{pageCounter},{depthMm}]]]";
        }
        if (command is "O") return "K";
        if (command is "A") { Array.Fill(motors, Normal); return "K"; }
        if (command is "B") { pageCounter = 0; return "K"; }
        if (command is "R0U=0" or "R0U=1")
        {
            if (command == "R0U=1" && sheets[3] != 0) Log($"stapled {sheets[3]} sheets");
            return "K";
        }
        var m = Regex.Match(command, @"^M([0-4])([RU])=(\d+)$");
        if (!m.Success) return "E";
        var motor = int.Parse(m.Groups[1].Value);
        var value = int.Parse(m.Groups[3].Value);
        if (m.Groups[2].Value == "U") return "K";
        motors[motor] = value;
        if (motors[2] == Open && motors[3] == Open && sheets[2] != 0)
        {
            Log($"{sheets[2]} sheets slid from the drum to the stapler");
            sheets[3] += sheets[2];
            sheets[2] = 0;
        }
        if (motor == 4 && value == Open && sheets[3] != 0 && !jam)
        {
            depthMm = Math.Max(0, depthMm - 1 - sheets[3] / 10);
            Log($"{sheets[3]} sheets pushed into the storage, depth {depthMm} mm");
            sheets[3] = 0;
        }
        return "K";
    }
}

// Control lines from stdin and from the lines appended to the control file.
new Thread(() => { for (string? l; (l = Console.ReadLine()) != null;) Control(l.Trim()); }) { IsBackground = true }.Start();
if (controlFile != null)
{
    File.WriteAllText(controlFile, "");
    new Thread(() =>
    {
        using var reader = new StreamReader(new FileStream(controlFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var pending = "";
        while (true)
        {
            pending += reader.ReadToEnd();
            for (int nl; (nl = pending.IndexOf('\n')) >= 0; pending = pending[(nl + 1)..]) Control(pending[..nl].Trim());
            Thread.Sleep(200);
        }
    }) { IsBackground = true }.Start();
}

// A new PDF in the printer's output folder is a print job: its pages come out of the printer.
if (printDir != null)
{
    var seen = new HashSet<string>(Directory.Exists(printDir) ? Directory.GetFiles(printDir, "*.pdf") : []);
    var sizes = new Dictionary<string, long>();
    new Thread(() =>
    {
        while (true)
        {
            Thread.Sleep(500);
            if (!Directory.Exists(printDir)) continue;
            foreach (var file in Directory.GetFiles(printDir, "*.pdf").Where(f => !seen.Contains(f)))
            {
                var size = new FileInfo(file).Length;
                if (!sizes.TryGetValue(file, out var last) || last != size || size == 0) { sizes[file] = size; continue; }
                seen.Add(file);
                var pages = Regex.Matches(Encoding.Latin1.GetString(File.ReadAllBytes(file)), @"/Type\s*/Page(?![a-zA-Z])").Count;
                Log($"printed {file}: {pages} pages");
                Print(Math.Max(pages, 1));
            }
        }
    }) { IsBackground = true }.Start();
}

using var line = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
using var fromServer = new StreamReader(line, Encoding.ASCII);
var toServer = new StreamWriter(line, Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
Log($"board simulated on {args[0]}");
for (string? command; (command = fromServer.ReadLine()) != null;)
{
    command = command.Trim();
    if (command.Length == 0) continue;
    var answer = Answer(command);
    toServer.WriteLine(answer);
    if (command != "S0?") Log($"{command} -> {answer}");
}
return 0;
