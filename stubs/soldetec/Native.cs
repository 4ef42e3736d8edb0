// A stand-in for the native card-terminal library that soldetec's wrappers call (the global Module1
// functions, soldetec.Rallelin and the native structs). Each native object is a small block whose
// first four bytes hold a handle to the state kept here. The library also acts as the terminal on
// its link (the configured host and port, or an existing serial device): a sale is answered at once
// from the request it got, approved when the amount is above zero.
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using System.Text;
using soldetec;

public static unsafe class Module1
{
    public static void* @new(uint size) => NativeMemory.AllocZeroed(size);

    public static void delete(void* pointer, uint size) => NativeMemory.Free(pointer);

    public static TLVContainer* TLVContainer_construct(TLVContainer* container)
    {
        container->Handle = Handles.Add(new SortedDictionary<ushort, byte[]>());
        return container;
    }

    public static TLVContainer* TLVContainer_construct(TLVContainer* container, ref TLVContainer other)
    {
        container->Handle = Handles.Add(new SortedDictionary<ushort, byte[]>(Tlv(other.Handle)));
        return container;
    }

    public static void TLVContainer_destruct(TLVContainer* container) => Handles.Remove(container->Handle);

    public static void TLVContainer_clear(TLVContainer* container) => Tlv(container->Handle).Clear();

    public static void TLVContainer_add(TLVContainer* container, ushort tag, long value) => Add(container, tag, value, 8);

    public static void TLVContainer_add(TLVContainer* container, ushort tag, int value) => Add(container, tag, value, 4);

    public static void TLVContainer_add(TLVContainer* container, ushort tag, short value) => Add(container, tag, value, 2);

    public static void TLVContainer_add(TLVContainer* container, ushort tag, sbyte value) => Add(container, tag, value, 1);

    public static void TLVContainer_add(TLVContainer* container, ushort tag, string value) => Tlv(container->Handle)[tag] = Encoding.UTF8.GetBytes(value);

    /// <summary>The value's bytes, or null when the tag is absent.</summary>
    public static byte[] TLVContainer_get(TLVContainer* container, ushort tag) => Tlv(container->Handle).GetValueOrDefault(tag);

    public static long BaseRequest_getCrn(BaseRequest* request) => Handles.Get<Rallelin.Request>(request->Handle).Crn;

    public static long BaseResponse_getCrn(BaseResponse* response) => Handles.Get<Rallelin.Response>(response->Handle).Crn;

    public static std.basic_string* BaseResponse_getRespCode(BaseResponse* response) => Handles.Get<Rallelin.Response>(response->Handle).RespCode;

    public static std.basic_string* BaseResponse_getText(BaseResponse* response) => Handles.Get<Rallelin.Response>(response->Handle).Text;

    public static uint BaseResponse_getResult(BaseResponse* response) => Handles.Get<Rallelin.Response>(response->Handle).Result;

    internal static SortedDictionary<ushort, byte[]> Tlv(int handle) => Handles.Get<SortedDictionary<ushort, byte[]>>(handle);

    /// <summary>Numbers are stored big-endian in the width of their type.</summary>
    private static void Add(TLVContainer* container, ushort tag, long value, int width)
    {
        var bytes = new byte[width];
        for (var i = 0; i < width; i++)
            bytes[i] = (byte)(value >> (8 * (width - 1 - i)));
        Tlv(container->Handle)[tag] = bytes;
    }
}

namespace std
{
    /// <summary>A C string kept in native memory; c_str gives its characters.</summary>
    public unsafe struct basic_string
    {
        public sbyte* Chars;
    }
}

namespace soldetec
{
    public struct TLVContainer { public int Handle; }
    public struct BaseRequest { public int Handle; }
    public struct BaseResponse { public int Handle; }
    public struct SOLNORIXConfig { public int Handle; }
    public struct SOLNORIXConnector { public int Handle; }
    public struct SOLNORIXKeepAlive { public int Handle; }
    public struct SOLNORIXIoHandler { public int Handle; }
    public struct TLVCallbackClient { public int Handle; }
    public struct TLVCallbackServer { public int Handle; }
    public struct PosModule { public int Handle; }
    public struct GetRecordResponse { public BaseResponse Base; }
    public struct LogonResponse { public BaseResponse Base; }
    public struct InfoRequest { public BaseRequest Base; }
    public struct MenuNavigatorRequest { public BaseRequest Base; }
    public struct SaleRequest { public BaseRequest Base; }
    public struct SaleCashRequest { public BaseRequest Base; }
    public struct VoidRequest { public BaseRequest Base; }
    public struct RefundRequest { public BaseRequest Base; }
    public struct PreauthRequest { public BaseRequest Base; }
    public struct PreauthVoidRequest { public BaseRequest Base; }
    public struct ReportRequest { public BaseRequest Base; }

    internal static class Handles
    {
        private static readonly Dictionary<int, object> objects = new();
        private static int last;

        internal static int Add(object value)
        {
            lock (objects)
            {
                objects[++last] = value;
                return last;
            }
        }

        internal static T Get<T>(int handle)
        {
            lock (objects)
                return (T)objects[handle];
        }

        internal static void Remove(int handle)
        {
            lock (objects)
                objects.Remove(handle);
        }
    }

    public static unsafe class Rallelin
    {
        internal class Request
        {
            public long Crn, Amount, Cashback;
            public uint Currency, Code;
            public std.basic_string* Value;
        }

        internal class Response
        {
            public long Crn, Amount;
            public uint Result;
            public std.basic_string* RespCode, Text, Receipt;
        }

        internal class Config
        {
            public int Uuid, Port, Speed, DataBits, StopBits, Mode;
            public sbyte* Host, ComName, Parity;
        }

        internal class Connector
        {
            public Config Config;
            public bool Connected;
        }

        private static Request RequestOf(void* request) => Handles.Get<Request>(((soldetec.BaseRequest*)request)->Handle);

        private static Response ResponseOf(void* response) => Handles.Get<Response>(((soldetec.BaseResponse*)response)->Handle);

        public static class StdString
        {
            public static sbyte* c_strCs(std.basic_string* text) => text == null ? null : text->Chars;
        }

        public static class GetRecordResponse
        {
            public static long getAmountCs(soldetec.GetRecordResponse* response) => ResponseOf(response).Amount;
            public static std.basic_string* getReceiptCs(soldetec.GetRecordResponse* response) => ResponseOf(response).Receipt;
        }

        public static class LogonResponse
        {
            public static std.basic_string* getReceiptCs(soldetec.LogonResponse* response) => ResponseOf(response).Receipt;
        }

        public static class InfoRequest
        {
            public static uint getCodeCs(soldetec.InfoRequest* request) => RequestOf(request).Code;
            public static std.basic_string* getValueCs(soldetec.InfoRequest* request) => RequestOf(request).Value;
        }

        public static class MenuNavigatorRequest
        {
            public static uint getCodeCs(soldetec.MenuNavigatorRequest* request) => RequestOf(request).Code;
        }

        public static class SaleRequest
        {
            /// <summary>A sale of amount (in minor units) in the given currency, tagged with crn.</summary>
            public static soldetec.SaleRequest* newCs(long amount, long crn, uint currency)
            {
                var request = (soldetec.SaleRequest*)NativeMemory.AllocZeroed((nuint)sizeof(soldetec.SaleRequest));
                request->Base.Handle = Handles.Add(new Request { Amount = amount, Crn = crn, Currency = currency });
                return request;
            }

            public static long getAmountCs(soldetec.SaleRequest* request) => RequestOf(request).Amount;
            public static uint getCurrencyCs(soldetec.SaleRequest* request) => RequestOf(request).Currency;
        }

        public static class SaleCashRequest
        {
            public static long getAmountCs(soldetec.SaleCashRequest* request) => RequestOf(request).Amount;
            public static long getCashbackCs(soldetec.SaleCashRequest* request) => RequestOf(request).Cashback;
            public static uint getCurrencyCs(soldetec.SaleCashRequest* request) => RequestOf(request).Currency;
        }

        public static class VoidRequest
        {
            public static long getAmountCs(soldetec.VoidRequest* request) => RequestOf(request).Amount;
            public static uint getCodeCs(soldetec.VoidRequest* request) => RequestOf(request).Code;
            public static std.basic_string* getValueCs(soldetec.VoidRequest* request) => RequestOf(request).Value;
        }

        public static class RefundRequest
        {
            public static long getAmountCs(soldetec.RefundRequest* request) => RequestOf(request).Amount;
            public static uint getCurrencyCs(soldetec.RefundRequest* request) => RequestOf(request).Currency;
        }

        public static class PreauthRequest
        {
            public static long getAmountCs(soldetec.PreauthRequest* request) => RequestOf(request).Amount;
            public static uint getCurrencyCs(soldetec.PreauthRequest* request) => RequestOf(request).Currency;
        }

        public static class PreauthVoidRequest
        {
            public static long getAmountCs(soldetec.PreauthVoidRequest* request) => RequestOf(request).Amount;
            public static uint getCurrencyCs(soldetec.PreauthVoidRequest* request) => RequestOf(request).Currency;
        }

        public static class ReportRequest
        {
            public static uint getCodeCs(soldetec.ReportRequest* request) => RequestOf(request).Code;
            public static std.basic_string* getValueCs(soldetec.ReportRequest* request) => RequestOf(request).Value;
        }

        public static class BaseRequest
        {
            /// <summary>The request as the terminal's TLV tags: operation, CRN, amount, currency.</summary>
            public static TLVContainer* encodeCs(soldetec.BaseRequest* request)
            {
                var fields = RequestOf(request);
                var container = Module1.TLVContainer_construct((TLVContainer*)Module1.@new(4u));
                // Every request is encoded as a SALE with only its CRN, amount and currency,
                // whatever its type, so the code and value of a void or report request are
                // dropped; the native library encodes each request type with its own fields.
                Module1.TLVContainer_add(container, 40960, "SALE");
                Module1.TLVContainer_add(container, 40961, fields.Crn);
                Module1.TLVContainer_add(container, 40962, fields.Amount);
                Module1.TLVContainer_add(container, 40963, (int)fields.Currency);
                return container;
            }

            public static void deleteCs(soldetec.BaseRequest* request)
            {
                Handles.Remove(request->Handle);
                NativeMemory.Free(request);
            }
        }

        public static class BaseResponse
        {
            public static void deleteCs(soldetec.BaseResponse* response)
            {
                Handles.Remove(response->Handle);
                NativeMemory.Free(response);
            }
        }

        public static class SOLNORIX
        {
            public static void* newCs(uint size) => NativeMemory.AllocZeroed(size);

            public static void deleteCs(void* config, uint size) => NativeMemory.Free(config);

            public static void destructCs(SOLNORIXConfig* config) => Handles.Remove(config->Handle);

            /// <summary>
            /// The transport is ignored and only the uuid is kept, so a connector built on this
            /// configuration has neither host nor serial device, and opening it returns 2; the
            /// native library exchanges data through the given I/O handler.
            /// </summary>
            public static SOLNORIXConfig* configCs(SOLNORIXConfig* config, int uuid, SOLNORIXIoHandler* transport, sbyte* logFile, int logLevel) =>
                Configure(config, new Config { Uuid = uuid });

            public static SOLNORIXConfig* configCs(SOLNORIXConfig* config, int uuid, sbyte* comName, int speed, int dataBits, sbyte* parity, int stopBits, sbyte* logFile, int logLevel) =>
                Configure(config, new Config { Uuid = uuid, ComName = comName, Speed = speed, DataBits = dataBits, Parity = parity, StopBits = stopBits });

            public static SOLNORIXConfig* configCs(SOLNORIXConfig* config, int uuid, sbyte* host, int port, int mode, sbyte* logFile, int logLevel) =>
                Configure(config, new Config { Uuid = uuid, Host = host, Port = port, Mode = mode });

            public static int getUuidCs(SOLNORIXConfig* config) => Of(config).Uuid;
            public static sbyte* getComNameCs(SOLNORIXConfig* config) => Of(config).ComName;
            public static int getDataBitsCs(SOLNORIXConfig* config) => Of(config).DataBits;
            public static sbyte* getHostCs(SOLNORIXConfig* config) => Of(config).Host;
            public static int getModeCs(SOLNORIXConfig* config) => Of(config).Mode;
            public static sbyte* getParityCs(SOLNORIXConfig* config) => Of(config).Parity;
            public static int getPortCs(SOLNORIXConfig* config) => Of(config).Port;
            public static int getSpeedCs(SOLNORIXConfig* config) => Of(config).Speed;
            public static int getStopBitsCs(SOLNORIXConfig* config) => Of(config).StopBits;

            internal static Config Of(SOLNORIXConfig* config) => Handles.Get<Config>(config->Handle);

            private static SOLNORIXConfig* Configure(SOLNORIXConfig* config, Config values)
            {
                config->Handle = Handles.Add(values);
                return config;
            }
        }

        public static class SOLNORIXConnector
        {
            public static soldetec.SOLNORIXConnector* newCs(SOLNORIXConfig* config)
            {
                var connector = (soldetec.SOLNORIXConnector*)NativeMemory.AllocZeroed((nuint)sizeof(soldetec.SOLNORIXConnector));
                connector->Handle = Handles.Add(new Connector { Config = config == null ? null : SOLNORIX.Of(config) });
                return connector;
            }

            public static void deleteCs(soldetec.SOLNORIXConnector* connector)
            {
                closeCs(connector);
                Handles.Remove(connector->Handle);
                NativeMemory.Free(connector);
            }

            /// <summary>
            /// 0 when the link is open, 1 without a configuration, 2 without a host and port or when
            /// the serial device does not exist.
            /// </summary>
            public static int openCs(soldetec.SOLNORIXConnector* connector)
            {
                var state = Of(connector);
                if (state.Config == null)
                    return 1;
                // No link is opened: a host counts as connected when the port is above zero, and a
                // serial device when a file exists at its name, whereas the native library
                // actually opens the connection to the terminal.
                state.Connected = state.Config.Host != null ? state.Config.Port > 0 : state.Config.ComName != null && File.Exists(new string(state.Config.ComName));
                return state.Connected ? 0 : 2;
            }

            /// <summary>
            /// Both execute forms throw NotSupportedException in this stub, while the native
            /// connector carries out the exchange with the terminal.
            /// </summary>
            public static void executeCs(soldetec.SOLNORIXConnector* connector, TLVContainer* request, TLVCallbackClient* callback, int channelId, int timeout) =>
                throw new NotSupportedException("No terminal exchange in the stand-in yet.");

            public static int executeCs(soldetec.SOLNORIXConnector* connector, TLVContainer* request, TLVContainer* response, int channelId, int timeout) =>
                throw new NotSupportedException("No terminal exchange in the stand-in yet.");

            /// <summary>
            /// Both overloads return 0 without keeping the callback, so no TLV callback ever fires
            /// in this stub; the native connector registers it for the channel.
            /// </summary>
            public static int setTLVCallbackCs(soldetec.SOLNORIXConnector* connector, TLVCallbackClient* callback, int channelId) => 0;

            public static int setTLVCallbackCs(soldetec.SOLNORIXConnector* connector, TLVCallbackServer* callback, int channelId) => 0;

            public static bool isConnectedCs(soldetec.SOLNORIXConnector* connector) => Of(connector).Connected;

            public static int getStatusCs(soldetec.SOLNORIXConnector* connector) => Of(connector).Connected ? 1 : 0;

            public static int closeCs(soldetec.SOLNORIXConnector* connector)
            {
                var state = Of(connector);
                state.Connected = false;
                return 0;
            }

            /// <summary>
            /// Ignored in this stub, so keep-alive settings have no effect; the native connector
            /// applies them to the link.
            /// </summary>
            public static void setKeepAliveConfigCs(soldetec.SOLNORIXConnector* connector, soldetec.SOLNORIXKeepAlive* keepAlive)
            {
            }

            internal static Connector Of(soldetec.SOLNORIXConnector* connector) => Handles.Get<Connector>(connector->Handle);
        }

        public static class SOLNORIXKeepAlive
        {
            public static void* newCs(uint size) => NativeMemory.AllocZeroed(size);

            public static void deleteCs(void* keepAlive, uint size) => NativeMemory.Free(keepAlive);

            public static void destructCs(soldetec.SOLNORIXKeepAlive* keepAlive)
            {
            }

            /// <summary>The 8-byte block holds the interval and the inactivity timeout.</summary>
            public static soldetec.SOLNORIXKeepAlive* configCs(soldetec.SOLNORIXKeepAlive* keepAlive, int interval, int inactivityTimeout)
            {
                ((int*)keepAlive)[0] = interval;
                ((int*)keepAlive)[1] = inactivityTimeout;
                return keepAlive;
            }

            public static int getIntervalCs(soldetec.SOLNORIXKeepAlive* keepAlive) => ((int*)keepAlive)[0];

            public static int getInactivityTimeoutCs(soldetec.SOLNORIXKeepAlive* keepAlive) => ((int*)keepAlive)[1];
        }

        public static class PosModule
        {
            public static soldetec.PosModule* newCs(soldetec.SOLNORIXConnector* connector)
            {
                var module = (soldetec.PosModule*)NativeMemory.AllocZeroed((nuint)sizeof(soldetec.PosModule));
                module->Handle = connector->Handle;
                return module;
            }

            public static void deleteCs(soldetec.PosModule* module) => NativeMemory.Free(module);

            private const string MerchantId = "000000012345678";
            private static int sequence;

            /// <summary>
            /// Starts a transaction; 3 when the link is not open. The terminal answers at once through
            /// onComplete: the request's operation, CRN, amount and currency, the result (1 approved,
            /// 0 declined with response code 13 when the amount is not above zero), display and
            /// receipt texts, and the data block of 4-byte big-endian tags and lengths with RRN,
            /// receipt number, auth id, BCD date (day, month, year) and time, merchant, transaction
            /// and application ids, STAN, the contactless flag and the terminal's address.
            /// </summary>
            public static int startCs(soldetec.PosModule* module, TLVContainer* request, Action<IntPtr> onComplete, Action<int, string> onInternalError, Action<int> onTimerUpdate)
            {
                // The answer is built in-process and onComplete is called before startCs returns,
                // while onInternalError and onTimerUpdate are never called. The native module
                // instead sends the request to the terminal and reports through these callbacks as
                // the exchange proceeds.
                var connector = Handles.Get<Connector>(module->Handle);
                if (!connector.Connected)
                    return 3;
                var fields = Module1.Tlv(request->Handle);
                long crn = Number(fields[40961]), amount = Number(fields[40962]), currency = Number(fields[40963]);
                var approved = amount > 0;
                var stan = Interlocked.Increment(ref sequence);
                var now = DateTime.Now;
                var rrn = $"{now:yy}"[1..] + $"{now.DayOfYear:D3}{now:HH}{stan:D6}";
                var authId = approved ? $"{crn % 1000000:D6}" : "";
                var text = approved ? "APPROVED" : "DECLINED";

                var data = new List<byte>();
                Put(data, 40969, Encoding.ASCII.GetBytes(rrn));
                Put(data, 45070, Encoding.ASCII.GetBytes($"{stan:D6}"));
                Put(data, 45071, Encoding.ASCII.GetBytes(authId));
                Put(data, 45072, Bcd(now.Day, now.Month, now.Year % 100));
                Put(data, 45073, Bcd(now.Hour, now.Minute, now.Second));
                Put(data, 45082, Encoding.ASCII.GetBytes(MerchantId));
                Put(data, 45083, Encoding.ASCII.GetBytes($"{crn}"));
                Put(data, 45086, Encoding.ASCII.GetBytes("A0000000041010"));
                Put(data, 45094, Encoding.ASCII.GetBytes($"{stan:D6}"));
                Put(data, 45106, [0, 0, 0, 1]);
                if (connector.Config.Host != null)
                {
                    Put(data, 45107, Encoding.ASCII.GetBytes(new string(connector.Config.Host)));
                    Put(data, 45108, Encoding.ASCII.GetBytes($"{connector.Config.Port}"));
                }

                var response = Module1.TLVContainer_construct((TLVContainer*)Module1.@new(4u));
                Module1.TLVContainer_add(response, 40960, Encoding.UTF8.GetString(fields[40960]));
                Module1.TLVContainer_add(response, 40961, crn);
                Module1.TLVContainer_add(response, 40962, amount);
                Module1.TLVContainer_add(response, 40963, (int)currency);
                Module1.TLVContainer_add(response, 40964, approved ? 1 : 0);
                Module1.TLVContainer_add(response, 40967, text);
                Module1.TLVContainer_add(response, 40968, $"SALE\nAMOUNT {amount / 100m:F2} {currency}\nRRN {rrn}\nAUTH {authId}\n{now:dd.MM.yy HH:mm:ss}\n{text}");
                Module1.TLVContainer_add(response, 40972, approved ? "00" : "13");
                Module1.Tlv(response->Handle)[40973] = data.ToArray();
                onComplete((IntPtr)response);
                return 0;
            }

            private static long Number(byte[] bytes) => bytes.Aggregate(0L, (number, b) => (number << 8) | b);

            private static byte[] Bcd(params int[] values) => values.Select(value => (byte)(value / 10 * 16 + value % 10)).ToArray();

            private static void Put(List<byte> data, int tag, byte[] value)
            {
                var header = new byte[8];
                BinaryPrimitives.WriteInt32BigEndian(header, tag);
                BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), value.Length);
                data.AddRange(header);
                data.AddRange(value);
            }
        }
    }
}
