/*
 * Drives a microcontroller board over a serial line: each command writes one text line and reads
 * one reply line, and only a reply of exactly "K" counts as success, while the status query
 * returns a JSON line that ProcessStatusJson turns into a MicroControllerStatus. InitSerial must
 * run first, as it replaces the constructor's port with one on the configured name and opens it. A
 * single-slot semaphore wraps each write and read pair so replies from concurrent callers cannot
 * mix. When the port is closed, QueryStatus, SendMotorTo and PowerMotor start Reconnect, which
 * keeps reopening it in the background.
 */
using HardwareAccess.Domain;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;
using MelviTec.Infrastructure.Exceptions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace HardwareAccess.Services
{
    public class MicroControllerService : IHardwareSerialMicroController
    {
        private readonly ILogger _logger;
        private readonly string _comPort;
        private SerialPort _serialPort;
        /// <summary>
        /// Upper bound in milliseconds (40 s) on how long WaitForPaperStatusChange polls before
        /// returning false.
        /// </summary>
        private readonly int _operation_timeout = 40000;
        /// <summary>
        /// Held for each write and reply pair and during each reconnect attempt; SemaphoreSlim is
        /// not reentrant, so a method holding it must not call another method that takes it.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1);
        private readonly Timer _proximityTimer;
        /// <summary>
        /// Read and written only while the semaphore is held; a second Reconnect that finds it set
        /// returns without touching the port.
        /// </summary>
        private bool isReconnecting;

        public MicroControllerService(HardwareConfiguration config, ILogger<MicroControllerService> logger)
        {
            _comPort = config.MicroControllerCom;
            _logger = logger;
            _serialPort = new SerialPort();
        }

        ~MicroControllerService()
        {
            _serialPort.Dispose();
        }

        /// <summary>
        /// Drops RTS and holds a break for 100 ms, then restores both. Being async void, it returns
        /// to the caller at the delay, so the lines are restored later. A closed or missing port
        /// makes it do nothing, and it does not take the semaphore.
        /// </summary>
        public async void ResetBoard()
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.RtsEnable = false;
                _serialPort.BreakState = true;

                await Task.Delay(100);

                _serialPort.BreakState = false;
                _serialPort.RtsEnable = true;
            }
        }

        /// <summary>
        /// Builds a port on the configured name at 115200 baud, 8 data bits, no parity and one stop
        /// bit, and opens it. Returns false, after logging, when no name is configured or opening
        /// throws.
        /// </summary>
        public bool InitSerial()
        {
            bool retVal = false;

            if (string.IsNullOrEmpty(_comPort) == false)
            {
                try
                {
                    _logger.LogDebug("Trying to open command serial on port " + _comPort);
                    _serialPort = new SerialPort(_comPort, 115200, Parity.None, 8, StopBits.One);
                    // ReadLine throws a TimeoutException when no reply line arrives within 2 s,
                    // which the command methods report as failures.
                    _serialPort.ReadTimeout = 2000;
                    _serialPort.Open();
                    retVal = true;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex,"Trying to open serial with error.");
                }
            }
            else
            {
                _logger.LogDebug("Missing uController COM port.");
            }

            return retVal;
        }



        /// <summary>
        /// async void: callers do not wait for reconnection. The semaphore is held for each attempt
        /// and released across every retry delay, so other callers are not kept waiting. It
        /// retries once per second until the port opens, with no limit.
        /// </summary>
        private async void Reconnect()
        {
            // Blocks synchronously, so when QueryStatus calls this right after releasing the
            // semaphore, the first attempt runs before control returns to QueryStatus.
            lockObject.Wait();

            try
            {
                if (!isReconnecting)
                {
                    _logger.LogDebug("Serial port trying to reconnect.");
                    isReconnecting = true;
                    try
                    {
                        // A failure to close is only logged, and the loop still tries to open the
                        // same port object, keeping its name and settings.
                        _serialPort.Close();
                    }
                    catch(Exception ex)
                    {
                        _logger.LogDebug("Failed to close serial port: " + ex.Message);
                    }

                    while (!_serialPort.IsOpen)
                    {
                        try
                        {
                            _serialPort.Open();
                            if (_serialPort.IsOpen)
                            {
                                _logger.LogDebug("Serial port reconnected successfully.");
                                break; 
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogDebug("Failed to open serial port: " + ex.Message);
                        }

                        lockObject.Release();
                        await Task.Delay(1000);
                        await lockObject.WaitAsync();
                    }
                    // Reached only once the port is open, so a later failure can start a new
                    // reconnect.
                    isReconnecting = false;
                }
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// Sends "S0?" and parses the JSON reply, returning null if the reply is not valid JSON and
        /// rethrowing write and read errors such as the 2 s timeout. With a closed port it calls
        /// itself with one retry fewer: with the default of 2 it makes two Reconnect calls, and the
        /// third call throws HardwareAccessException.
        /// </summary>
        public MicroControllerStatus QueryStatus(int retryCount = 2)
        {
            lockObject.Wait();

            try
            {
                _logger.LogDebug($"Get status");
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    try
                    {
                        _serialPort.WriteLine("S0?");
                        var line = _serialPort.ReadLine();

                        _logger.LogDebug($"Status:{line}");

                        return ProcessStatusJson(line);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Could not query uController status.");
                        throw;
                    }
                }
                else
                {
                    if (retryCount <= 0)
                        throw new HardwareAccessException("Could not reconnect to query status from uController.");

                    _logger.LogDebug($"Get status -> reconnect");
                    // The semaphore is released so Reconnect can take it. Because Reconnect is not
                    // awaited, the retry can run before the port has opened again (Reconnect gives
                    // the semaphore up between its attempts). Each retry costs one attempt, and none
                    // are left after 2.
                    lockObject.Release();
                    try
                    {
                        Reconnect();

                        return QueryStatus(retryCount - 1);
                    }
                    finally
                    {
                        // Retakes the semaphore that the outer finally releases, so Wait and
                        // Release stay paired on the way out, also when the recursive call throws.
                        lockObject.Wait();
                    }
                }
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// Powers the motor, then sends "M&lt;index&gt;R=&lt;destination as int&gt;"; motor 2 with
        /// a destination of value 3 sends "M2R=3". PowerMotor runs before the semaphore is taken
        /// because it takes the semaphore itself. Any failure, including a bad PowerMotor reply, is
        /// wrapped in a new HardwareAccessException. A closed port starts Reconnect and then throws
        /// the bad-response exception, since result stays false.
        /// </summary>
        public void SendMotorTo(int motorIndex, MotorDestinations destination)
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                try
                {
                    PowerMotor(motorIndex);

                    lockObject.Wait();
                    try
                    {
                        _serialPort.WriteLine($"M{motorIndex}R={(int)destination}");
                        var response = _serialPort.ReadLine();

                        if ("K".Equals(response)) result = true;
                    }
                    finally
                    {
                        lockObject.Release();
                    }
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException($"Could not move motor {motorIndex} to {destination}.", ex);
                }
            }
            else
            {
                Reconnect();
            }

            if (!result) throw new HardwareAccessException($"Could not move motor {motorIndex} to {destination}. Bad response.");
        }

        /// <summary>
        /// Sends "M&lt;index&gt;U=&lt;on&gt;", so the default for motor 1 sends "M1U=1". The value
        /// of on is written as given; only the message text treats any value other than 1 as off. A
        /// closed port starts Reconnect and then throws, as in SendMotorTo.
        /// </summary>
        public void PowerMotor(int motorIndex, int on = 1)
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                lockObject.Wait();
                try
                {
                    _serialPort.WriteLine($"M{motorIndex}U={on}");
                    var response = _serialPort.ReadLine();

                    if ("K".Equals(response)) result = true;
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException($"Could not power {(on==1?"on":"off")} motor {motorIndex}.", ex);
                }
                finally
                {
                    lockObject.Release();
                }
            }
            else
            {
                Reconnect();
            }

            if (!result) throw new HardwareAccessException($"Could not power {(on == 1 ? "on" : "off")} motor {motorIndex}. Bad response");
        }

        /// <summary>
        /// Sends "R0U=1" or "R0U=0". Unlike the motor methods it does not reconnect: a closed port
        /// leaves result false and throws at once.
        /// </summary>
        public void PowerStapler(bool isOn)
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                lockObject.Wait();
                try
                {
                    int on = isOn ? 1 : 0;
                    _serialPort.WriteLine($"R0U={on}");
                    var response = _serialPort.ReadLine();

                    if ("K".Equals(response)) result = true;
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException("Could not turn " + (isOn ? "on" : "off") + " the power stapler.", ex);
                }
                finally
                {
                    lockObject.Release();
                }
            }

            if (!result) throw new HardwareAccessException("Could not turn " + (isOn ? "on" : "off") + " the power stapler.");
        }

        /// <summary>
        /// Sends the single-line command "O" and expects "K". A closed port throws without
        /// reconnecting, as in PowerStapler.
        /// </summary>
        public void Dummy()
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                lockObject.Wait();
                try
                {
                    _serialPort.WriteLine("O");
                    var response = _serialPort.ReadLine();

                    if ("K".Equals(response)) result = true;
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException("Could not execute dummy command.", ex);
                }
                finally
                {
                    lockObject.Release();
                }
            }

            if (!result) throw new HardwareAccessException("Could not execute dummy command. Bad response.");
        }

        /// <summary>
        /// Sends "A" and expects "K". A closed port throws without reconnecting.
        /// </summary>
        public void InitBoard()
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                lockObject.Wait();
                try
                {
                    _serialPort.WriteLine("A");
                    var response = _serialPort.ReadLine();

                    if ("K".Equals(response)) result = true;
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException("Could not initialize uController board.", ex);
                }
                finally
                {
                    lockObject.Release();
                }
            }

            if (!result) throw new HardwareAccessException("Could not initialize uController board. Bad response.");
        }

        /// <summary>
        /// Sends "B" and expects "K". A closed port throws without reconnecting.
        /// </summary>
        public void ResetPaperCounter()
        {
            var result = false;
            if (_serialPort != null && _serialPort.IsOpen)
            {
                lockObject.Wait();
                try
                {
                    _serialPort.WriteLine("B");
                    var response = _serialPort.ReadLine();

                    if ("K".Equals(response)) result = true;
                }
                catch (Exception ex)
                {
                    throw new HardwareAccessException("Could not reset paper counter.", ex);
                }
                finally
                {
                    lockObject.Release();
                }
            }

            if (!result) throw new HardwareAccessException("Could not reset paper counter.");
        }

        /// <summary>
        /// Polls QueryStatus every 500 ms until the chosen paper sensor reads set (status true) or
        /// clear (status false), then returns true. Returns false when the 40 s limit or the
        /// caller's token cancels the delay. A null status from an unparsable reply just waits for
        /// the next poll, while QueryStatus exceptions and an out-of-range sensorIndex propagate.
        /// </summary>
        public async Task<bool> WaitForPaperStatusChange(int sensorIndex, bool status, CancellationToken cancellationToken = default)
        {
            // Timeout period for the operation
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // The linked source cancels on whichever comes first, the caller's token or the
                // timeout; cancellation is noticed only at the delay, not during a QueryStatus
                // call.
                cts.CancelAfter(_operation_timeout);

                try
                {
                    while (true)
                    {
                        // Polling interval (e.g., every 500 milliseconds)
                        await Task.Delay(500, cts.Token);

                        // Query the material stack status
                        var currentStatus = QueryStatus();
                        // Sensor values are masked bits, not 0 or 1: for sensor 2 a set bit reads
                        // 4, so any non-zero value counts as set.
                        if (currentStatus != null)
                        {
                            // Check if the sensor matches the desired status
                            if (status && currentStatus.PaperSensors[sensorIndex] != 0) return true;
                            if (!status && currentStatus.PaperSensors[sensorIndex] == 0) return true;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Task.Delay throws TaskCanceledException, a subclass of
                    // OperationCanceledException, so both the timeout and caller cancellation end
                    // here.
                    return false;
                }                
            }
        }

        /// <summary>
        /// Expects a JSON array whose second element holds at least five arrays. Malformed JSON
        /// returns null, as no status was read, but missing elements or wrong types throw
        /// exceptions other than JsonException, and those are not caught.
        /// </summary>
        public static MicroControllerStatus ProcessStatusJson(string json)
        {
            MicroControllerStatus status = new MicroControllerStatus();

            try
            {
                JArray reply = JArray.Parse(json);
                // Each cast throws InvalidCastException when the element is not an array.
                JArray sensorGroups = (JArray)reply[1];
                JArray coversPaperSensors = (JArray)sensorGroups[0];
                JArray esp2 = (JArray)sensorGroups[1];
                JArray pn532 = (JArray)sensorGroups[2];
                JArray vl53L0 = (JArray)sensorGroups[3];
                JArray esp1 = (JArray)sensorGroups[4];

                // The second element of the first group is a bit mask: bit i gives paper sensor i
                // and bit i+8 gives presence sensor i, each stored as the masked value. For a mask
                // of 261 (0x105), PaperSensors[0] is 1, PaperSensors[2] is 4 and
                // PresenceSensors[0] is 256. The loop counts come from the array lengths in
                // MicroControllerStatus.
                for (int i = 0; i < status.PaperSensors.Length; i++)
                {
                    status.PaperSensors[i] = ((int)coversPaperSensors[1]) & (1 << i);
                }

                for (int i = 0; i < status.PresenceSensors.Length; i++)
                {
                    status.PresenceSensors[i] = ((int)coversPaperSensors[1]) & (1 << (i + 8));
                }

                status.PageCounter = (int)esp1[3];
                // The depth is parsed from the element's string form, so a quoted number parses
                // too; -1 marks a group with four or fewer elements.
                status.DepthSensorMm = esp1.Count > 4 ? int.Parse(esp1[4].ToString()) : -1;
            }
            catch (JsonException jex)
            {
                Trace.WriteLine(jex);
                return null;
            }

            return status;
        }

        #region IHardwareSerialMicroController

        // The asynchronous members wrap the methods above; the token is only passed on where a
        // method takes one.
        public Task InitSerialAsync() => Task.FromResult(InitSerial());

        /// <summary>
        /// Returns a completed task as soon as ResetBoard reaches its delay, before the control
        /// lines are restored.
        /// </summary>
        public Task ResetBoardAsync()
        {
            ResetBoard();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Task.Run uses the token only to skip starting the work; once Dummy runs, it is not
        /// cancelled.
        /// </summary>
        public Task TestAsync(CancellationToken token) => Task.Run(Dummy, token);

        public Task InitBoardAsync(CancellationToken token) => Task.Run(InitBoard, token);

        public Task SendMotorToAsync(int motorIndex, MotorDestinations destination, CancellationToken token) =>
            Task.Run(() => SendMotorTo(motorIndex, destination), token);

        /// <summary>
        /// Runs QueryStatus on a pool thread, so its blocking semaphore wait and serial read do not
        /// hold the caller's thread.
        /// </summary>
        public Task<MicroControllerStatus> QueryStatusAsync(int retryCount, CancellationToken token) =>
            Task.Run(() => QueryStatus(retryCount), token);

        public Task ResetPaperCounterAsync(CancellationToken token) => Task.Run(ResetPaperCounter, token);

        public Task PowerMotorAsync(int motorIndex, CancellationToken token, int on = 1) =>
            Task.Run(() => PowerMotor(motorIndex, on), token);

        public Task PowerStaplerAsync(bool isOn, CancellationToken token) => Task.Run(() => PowerStapler(isOn), token);

        public Task<bool> WaitForPaperStatusChangeAsync(int sensorIndex, bool status, CancellationToken token) =>
            WaitForPaperStatusChange(sensorIndex, status, token);

        /// <summary>
        /// Closes the port without taking the semaphore. Commands issued afterwards find the port
        /// closed, and only QueryStatus, SendMotorTo and PowerMotor would start Reconnect.
        /// </summary>
        public Task ShutdownAsync(CancellationToken token)
        {
            _serialPort.Close();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Suppressing finalization keeps the finalizer from disposing the port a second time.
        /// </summary>
        public void Dispose()
        {
            _serialPort.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
