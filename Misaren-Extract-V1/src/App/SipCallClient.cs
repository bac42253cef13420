using SIPSorcery.Media;
using SIPSorcery.Net;
using SIPSorcery.SIP;
using SIPSorcery.SIP.App;
using SIPSorceryMedia.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace App
{
    /// <summary>
    /// Owns one SIP transport, one registration and at most one outbound call at a time. Incoming
    /// calls are answered busy, and each call's progress is kept in a SessionRecord that is saved
    /// and published to listeners.
    /// </summary>
    internal sealed class SipCallClient : IDisposable
    {
        #region Fields

        /// <summary>
        /// Guards currentRecord, hangUpRequested and the audio and media fields that are read
        /// together with them.
        /// </summary>
        private readonly object stateLock = new object();
        /// <summary>
        /// Lets only one PlaceCallAsync run at a time. A second caller fails at once instead of
        /// queueing.
        /// </summary>
        private readonly SemaphoreSlim callGate = new SemaphoreSlim(1);

        private readonly SessionDatabase database;
        private SIPTransport transport;
        private SIPRegistrationUserAgent registration;
        private SIPUserAgent userAgent;
        private VoIPMediaSession mediaSession;
        private NAudioEndpoint audioEndpoint;
        private AccountSettings settings;
        private SessionRecord currentRecord;

        private IPAddress localAddress;
        private long rtpPacketsReceived;
        /// <summary>
        /// Bumped by every Teardown so that a StartAsync still awaiting DNS can see it has been
        /// superseded and give up.
        /// </summary>
        private int generation;
        private bool disposed, hangUpRequested;

        private Action<string> traceHandlers, statusHandlers;
        private Action<SessionRecord> recordHandlers;
        private bool registered;

        #endregion

        #region Properties

        internal bool IsRegistered
        {
            get => registered;
            private set => registered = value;
        }

        /// <summary>
        /// Uses Monitor.Enter with lockTaken so the lock is released only if it was really
        /// acquired.
        /// </summary>
        internal bool HasActiveCall
        {
            get
            {
                var lockTaken = false;

                try
                {
                    Monitor.Enter(stateLock, ref lockTaken);

                    return currentRecord != null;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(stateLock);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Lock-free add and remove: if another thread swapped the delegate between the read and
        /// the CompareExchange, the loop retries with the newer value, so no subscription is lost.
        /// </summary>
        internal event Action<string> TraceReceived
        {
            add
            {
                Action<string> current = traceHandlers;
                Action<string> expected;

                do
                {
                    expected = current;
                    Action<string> combined = (Action<string>)Delegate.Combine(expected, value);
                    // CompareExchange returns the value it found, and the swap happened only if
                    // that equals expected.
                    current = Interlocked.CompareExchange(ref traceHandlers, combined, expected);
                } while (current != expected);
            }
            remove
            {
                Action<string> current = traceHandlers;
                Action<string> expected;

                do
                {
                    expected = current;
                    Action<string> reduced = (Action<string>)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref traceHandlers, reduced, expected);
                } while (current != expected);
            }
        }

        internal event Action<string> StatusChanged
        {
            add
            {
                Action<string> current = statusHandlers;
                Action<string> expected;

                do
                {
                    expected = current;
                    Action<string> combined = (Action<string>)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref statusHandlers, combined, expected);
                } while (current != expected);
            }
            remove
            {
                Action<string> current = statusHandlers;
                Action<string> expected;

                do
                {
                    expected = current;
                    Action<string> reduced = (Action<string>)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref statusHandlers, reduced, expected);
                } while (current != expected);
            }
        }

        internal event Action<SessionRecord> RecordChanged
        {
            add
            {
                Action<SessionRecord> current = recordHandlers;
                Action<SessionRecord> expected;

                do
                {
                    expected = current;
                    Action<SessionRecord> combined = (Action<SessionRecord>)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref recordHandlers, combined, expected);
                } while (current != expected);
            }
            remove
            {
                Action<SessionRecord> current = recordHandlers;
                Action<SessionRecord> expected;

                do
                {
                    expected = current;
                    Action<SessionRecord> reduced = (Action<SessionRecord>)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref recordHandlers, reduced, expected);
                } while (current != expected);
            }
        }

        #endregion

        internal SipCallClient(SessionDatabase database) => this.database = database;

        #region Utilities: event raisers

        /// <summary>
        /// Splits the body on CR and LF, dropping empty lines, and forwards only lines matching the
        /// listed prefixes or exact values. A null body yields no trace lines.
        /// </summary>
        private void TraceSdp(string sdp)
        {
            // Copied to a local so that a concurrent unsubscribe cannot null the delegate between
            // the check and the call.
            Action<string> handler = traceHandlers;

            if (handler != null)
                foreach (string line in (sdp ?? Resources.StringTable.GetString12()).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    if (line.StartsWith(Resources.StringTable.GetString338()) || line.StartsWith(Resources.StringTable.GetString339()) || line.StartsWith(Resources.StringTable.GetString340()) ||
                        line == Resources.StringTable.GetString341() || line == Resources.StringTable.GetString342() || line == Resources.StringTable.GetString343() || line == Resources.StringTable.GetString344())
                        handler(Resources.StringTable.GetString345() + line);
        }

        private void RaiseStatus(string message)
        {
            Action<string> handler = statusHandlers;

            if (handler != null) handler(message);
        }

        #endregion

        #region Utilities: call state

        /// <summary>
        /// Replaces any previous transport and registration and begins registering. It refuses
        /// while a call is active because Teardown would end that call.
        /// </summary>
        internal async Task StartAsync(AccountSettings accountSettings)
        {
            if (HasActiveCall) throw new InvalidOperationException(Resources.StringTable.GetString872());

            Teardown();

            // Captured before the await. If Teardown or Dispose runs during the DNS lookup, the
            // check below stops this start from building on a torn-down client.
            int startGeneration = generation;
            accountSettings.Validate();
            settings = accountSettings;

            IPAddress[] addresses = await Task.Run(() => Dns.GetHostAddresses(accountSettings.Server));

            if (disposed || startGeneration != generation) return;

            // Only IPv4 addresses are used, matching the InterNetwork probe socket and channels
            // below.
            IPAddress remoteAddress = addresses.FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork) ?? throw new InvalidOperationException(Resources.StringTable.GetString873());

            transport = new SIPTransport();
            transport.SIPRequestOutTraceEvent += OnRequestOut;

            // Connecting a UDP socket sends nothing. It only makes the OS choose the local
            // interface that routes to the server, and that address is then used for the SIP
            // channels and RTP.
            using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Connect(new IPEndPoint(remoteAddress, accountSettings.Port));
                localAddress = ((IPEndPoint)probe.LocalEndPoint).Address;
            }

            // Port 0 lets the OS pick a free local port.
            IPEndPoint localEndPoint = new IPEndPoint(localAddress, 0);

            if (accountSettings.Transport == Resources.StringTable.GetString263()) transport.AddSIPChannel(new SIPTLSChannel(localEndPoint));
            else if (accountSettings.Transport == Resources.StringTable.GetString262()) transport.AddSIPChannel(new SIPTCPChannel(localEndPoint));
            else transport.AddSIPChannel(new SIPUDPChannel(localEndPoint));

            // Must map the transport setting the same way as the channel choice above, or the
            // endpoint protocol would not match the channel that was added.
            SIPProtocolsEnum protocol = accountSettings.Transport == Resources.StringTable.GetString263() ? SIPProtocolsEnum.tls : accountSettings.Transport == Resources.StringTable.GetString262() ? SIPProtocolsEnum.tcp : SIPProtocolsEnum.udp;

            SIPEndPoint sipEndPoint = new SIPEndPoint(protocol, new IPEndPoint(remoteAddress, accountSettings.Port));
            string uriScheme = accountSettings.Transport == Resources.StringTable.GetString263() ? Resources.StringTable.GetString875() : Resources.StringTable.GetString874();

            SIPURI contactUri = SIPURI.ParseSIPURI(uriScheme + accountSettings.AuthName + Resources.StringTable.GetString876() + accountSettings.ServerHost());
            SIPURI fromUri = SIPURI.ParseSIPURI(Resources.StringTable.GetString874() + accountSettings.AuthName + Resources.StringTable.GetString877());

            // The last argument, 300, is the requested registration expiry.
            registration = new SIPRegistrationUserAgent(transport, sipEndPoint, contactUri, accountSettings.DisplayText(), accountSettings.Password, null, accountSettings.ServerAddress(), fromUri, 300);
            // Events are handled only while registration still refers to this instance. Teardown
            // nulls the field before stopping it, so events from an old or stopping registration
            // are ignored.
            SIPRegistrationUserAgent startedRegistration = registration;

            registration.RegistrationSuccessful += (uri, response) =>
            {
                if (disposed || !ReferenceEquals(registration, startedRegistration)) return;

                IsRegistered = true;
                RaiseStatus(Resources.StringTable.GetString867());
            };
            registration.RegistrationFailed += (uri, response, error) =>
            {
                if (!ReferenceEquals(registration, startedRegistration)) return;

                IsRegistered = false;
                RaiseStatus(Resources.StringTable.GetString868() + (response == null ? Resources.StringTable.GetString12() : Resources.StringTable.GetString869() + (int)response.Status + Resources.StringTable.GetString870()));
            };
            registration.RegistrationTemporaryFailure += (uri, response, error) =>
            {
                if (!ReferenceEquals(registration, startedRegistration)) return;

                IsRegistered = false;
                RaiseStatus(Resources.StringTable.GetString871());
            };
            registration.RegistrationRemoved += (uri, response) =>
            {
                if (!ReferenceEquals(registration, startedRegistration)) return;

                IsRegistered = false;
                RaiseStatus(Resources.StringTable.GetString358());
            };

            userAgent = new SIPUserAgent(transport, sipEndPoint);
            userAgent.ClientCallTrying += OnCallTrying;
            userAgent.ClientCallRinging += OnCallRinging;
            userAgent.ClientCallAnswered += OnCallAnswered;
            userAgent.ClientCallFailed += OnCallFailed;
            userAgent.OnCallHungup += OnCallHungup;

            SIPTransport startedTransport = transport;
            // Every incoming INVITE gets 486 Busy Here. Send failures are swallowed because there
            // is no caller to report them to.
            userAgent.OnIncomingCall += async (agent, request) =>
            {
                try
                {
                    await startedTransport.SendResponseAsync(SIPResponse.GetResponse(request, SIPResponseStatusCodesEnum.BusyHere, null));
                }
                catch (Exception)
                {
                }
            };

            RaiseStatus(Resources.StringTable.GetString878());
            // Registration success or failure arrives later through the handlers above. This
            // method returns before then.
            registration.Start();
        }

        /// <summary>
        /// Ignored once the call has finished, since late provisional or answer events may still
        /// arrive.
        /// </summary>
        private void UpdateCallState(string state, SIPResponse response)
        {
            lock (stateLock)
            {
                if (currentRecord == null) return;

                currentRecord.CallState = state;

                if (response != null)
                {
                    // StatusCode holds the last SIP status code and Note holds its reason phrase.
                    currentRecord.StatusCode = (int)response.Status;
                    currentRecord.Note = response.ReasonPhrase;
                }

                // StartTicks is set only on the first answered state, so a repeated answer event
                // does not move the call start.
                if (state == Resources.StringTable.GetString346() && currentRecord.StartTicks == 0L) currentRecord.StartTicks = DateTime.UtcNow.Ticks;

                PublishRecord();
            }
        }

        /// <summary>
        /// Assumes stateLock is held.
        /// </summary>
        private void PublishRecord()
        {
            if (currentRecord == null) return;

            if (audioEndpoint != null)
            {
                // SamplesSent counts what the audio source sent and FramesReceived what the sink
                // received.
                currentRecord.SamplesSent = Interlocked.Read(ref audioEndpoint.sourceSamplesSent);
                currentRecord.FramesReceived = Interlocked.Read(ref audioEndpoint.sinkFramesReceived);
            }

            database.QueueSave(currentRecord);
            recordHandlers?.Invoke(currentRecord.Clone());
        }

        /// <summary>
        /// Throws when another placement is running, when not registered, or when a call already
        /// exists. Any failure after the record is created finishes the call and rethrows.
        /// </summary>
        internal async Task PlaceCallAsync(CallTarget target, string number)
        {
            // A zero timeout makes this a try-acquire, so overlapping requests fail rather than
            // wait.
            if (!await callGate.WaitAsync(0)) throw new InvalidOperationException(Resources.StringTable.GetString879());

            try
            {
                if (disposed || !IsRegistered || userAgent == null) throw new InvalidOperationException(Resources.StringTable.GetString880());
                if (HasActiveCall) throw new InvalidOperationException(Resources.StringTable.GetString881());

                string destination = CallTarget.ResolveDestination(number, settings.DialRule, settings.AutoRegister, settings.Enabled);

                SessionRecord record = new SessionRecord
                {
                    Caller = number,
                    Callee = destination,
                    AuthName = settings.AuthName,
                    ServerAddress = settings.ServerAddress(),
                    Transport = settings.Transport,
                    Summary = target == null ? Resources.StringTable.GetString12() : target.Summary,
                    Target = target == null ? Resources.StringTable.GetString882() : target.Target,
                    Detail = target == null ? Resources.StringTable.GetString12() : target.Detail,
                    CallId = target == null ? Resources.StringTable.GetString882() : target.GetCallId(),
                    Headers = target == null ? new Dictionary<string, string>() : new Dictionary<string, string>(target.Headers)
                };

                // The record is persisted before it becomes current, so a record exists even if
                // setup fails right after.
                await database.QueueSave(record);
                await database.FlushAsync();

                lock (stateLock)
                {
                    currentRecord = record;
                    hangUpRequested = false;
                    // Publishing while holding the lock, as PublishRecord requires.
                    PublishRecord();
                }

                try
                {
                    audioEndpoint = new NAudioEndpoint(NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetWaveInDeviceNames(), settings.InputDevice), NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetRenderDeviceNames(), settings.OutputDevice));
                    audioEndpoint.OnAudioSourceError += OnAudioSourceError;
                    audioEndpoint.OnAudioSinkError += OnAudioSinkError;

                    await audioEndpoint.StartAudioSink();

                    // A hang-up during the setup has already finished the call, so it is not
                    // placed. An endpoint that the finish did not take is closed here, outside
                    // the lock as in FinishCall.
                    NAudioEndpoint unplaced = null;
                    bool hungUp;
                    lock (stateLock) { hungUp = hangUpRequested; if (hungUp) { unplaced = audioEndpoint; audioEndpoint = null; } }
                    if (hungUp) { unplaced?.Dispose(); return; }

                    MediaEndPoints mediaEndPoints = new MediaEndPoints
                    {
                        AudioSource = audioEndpoint,
                        AudioSink = audioEndpoint
                    };

                    mediaSession = new VoIPMediaSession(mediaEndPoints, localAddress, 0);
                    // Accepts RTP from a source other than the address given in the SDP.
                    mediaSession.AcceptRtpFromAny = true;

                    // Reset before subscribing so the first-packet trace and the no-audio checks
                    // apply to this call only.
                    rtpPacketsReceived = 0L;
                    mediaSession.OnRtpPacketReceived += OnRtpPacketReceived;
                    mediaSession.OnAudioFormatsNegotiated += OnAudioFormatsNegotiated;

                    string destinationUri = (settings.Transport == Resources.StringTable.GetString263() ? Resources.StringTable.GetString875() : Resources.StringTable.GetString874()) + destination + Resources.StringTable.GetString876() + settings.ServerAddress() + (settings.Transport == Resources.StringTable.GetString261() ? Resources.StringTable.GetString12() : Resources.StringTable.GetString883() + settings.Transport.ToLowerInvariant());
                    SIPCallDescriptor callDescriptor = new SIPCallDescriptor(settings.AuthName, settings.Password, destinationUri, Resources.StringTable.GetString874() + settings.AuthName + Resources.StringTable.GetString876() + settings.ServerHost(), destinationUri, null, null, settings.DisplayText(), SIPCallDirection.Out, Resources.StringTable.GetString884());

                    // 45 is passed as the ring timeout. A false result means the call was not
                    // answered, and it is finished as such here.
                    bool answered = await userAgent.Call(callDescriptor, mediaSession, 45);

                    if (!answered) FinishCall(Resources.StringTable.GetString364(), 0, Resources.StringTable.GetString885());
                }
                catch (Exception)
                {
                    FinishCall(Resources.StringTable.GetString71(), 0, Resources.StringTable.GetString886());

                    throw;
                }
            }
            finally
            {
                callGate.Release();
            }
        }

        /// <summary>
        /// Safe to call more than once: only the first call after a record exists does anything.
        /// The media session and endpoint are taken under the lock but closed outside it, so their
        /// callbacks cannot deadlock on stateLock.
        /// </summary>
        private void FinishCall(string state, int statusCode, string reason)
        {
            NAudioEndpoint endpoint;
            VoIPMediaSession session;

            lock (stateLock)
            {
                if (currentRecord == null) return;

                // A local hang-up overrides whatever state the caller passed. It counts as a
                // normal end if the call was answered, and as cancelled otherwise.
                if (hangUpRequested) state = currentRecord.StartTicks != 0L ? Resources.StringTable.GetString68() : Resources.StringTable.GetString347();

                currentRecord.CallState = state;
                currentRecord.EndTicks = DateTime.UtcNow.Ticks;

                if (statusCode != 0) currentRecord.StatusCode = statusCode;
                currentRecord.Note = reason;

                // An audio device error takes precedence over the call outcome. Otherwise an
                // answered call that never received RTP gets a note about missing audio.
                if (audioEndpoint != null && !string.IsNullOrEmpty(audioEndpoint.lastError))
                {
                    currentRecord.CallState = Resources.StringTable.GetString348();
                    currentRecord.Note += Resources.StringTable.GetString349() + audioEndpoint.lastError;
                }
                else if (currentRecord.StartTicks > 0L && Interlocked.Read(ref rtpPacketsReceived) == 0L) currentRecord.Note += Resources.StringTable.GetString350();

                PublishRecord();
                // Cleared after the final publish so that the end state is saved and sent before
                // the call stops counting as active.
                currentRecord = null;

                endpoint = audioEndpoint;
                audioEndpoint = null;

                session = mediaSession;
                mediaSession = null;
            }

            session?.Close(Resources.StringTable.GetString351());
            endpoint?.Dispose();

            RaiseStatus(state);
        }

        /// <summary>
        /// Sends BYE for an established call and CANCEL otherwise, then records the end. With no
        /// call, it only sets hangUpRequested, and FinishCall does nothing.
        /// </summary>
        internal void HangUp()
        {
            bool wasAnswered;

            lock (stateLock)
            {
                wasAnswered = currentRecord != null && currentRecord.StartTicks != 0L;
                hangUpRequested = true;
            }

            if (userAgent != null)
                if (userAgent.IsCallActive) userAgent.Hangup();
                else userAgent.Cancel();

            FinishCall(wasAnswered ? Resources.StringTable.GetString68() : Resources.StringTable.GetString347(), 0, Resources.StringTable.GetString352());
        }

        internal void RefreshRecord()
        {
            lock (stateLock)
                if (currentRecord != null)
                    PublishRecord();
        }

        /// <summary>
        /// Connection-related changes force a Teardown, so StartAsync must be called again. Device
        /// and dial-rule values are validated and stored either way.
        /// </summary>
        internal void ApplySettings(AccountSettings newSettings)
        {
            newSettings.Validate();
            StoreDevicesAndDialRule(newSettings.InputDevice, newSettings.OutputDevice, newSettings.DialRule);

            bool changed = settings != null && (settings.Server != newSettings.Server || settings.Port != newSettings.Port || settings.Transport != newSettings.Transport || settings.AuthName != newSettings.AuthName || settings.DisplayName != newSettings.DisplayName || settings.Password != newSettings.Password || settings.Domain != newSettings.Domain);
            if (changed) Teardown();

            settings = newSettings;
        }

        /// <summary>
        /// Throws during a call. FindDeviceIndex and ValidateRule are called only for their
        /// validation, and their results are discarded.
        /// </summary>
        internal void StoreDevicesAndDialRule(string inputDevice, string outputDevice, string dialRule)
        {
            if (HasActiveCall) throw new InvalidOperationException(Resources.StringTable.GetString353());

            NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetWaveInDeviceNames(), inputDevice);
            NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetRenderDeviceNames(), outputDevice);
            CallTarget.ValidateRule(Resources.StringTable.GetString354(), dialRule);

            if (settings != null)
            {
                settings.InputDevice = inputDevice;
                settings.OutputDevice = outputDevice;
                settings.DialRule = dialRule;
            }
        }

        #endregion

        internal string CallStatusText
        {
            get
            {
                lock (stateLock)
                    if (currentRecord == null) return Resources.StringTable.GetString12();
                    else if (audioEndpoint != null && !string.IsNullOrEmpty(audioEndpoint.lastError)) return audioEndpoint.lastError;
                    else if (currentRecord.StartTicks > 0L && DateTime.UtcNow.Ticks - currentRecord.StartTicks > TimeSpan.FromSeconds(5d).Ticks && Interlocked.Read(ref rtpPacketsReceived) == 0L) return Resources.StringTable.GetString355();
                    else return audioEndpoint == null ? Resources.StringTable.GetString12() : Resources.StringTable.GetString356() + audioEndpoint.sinkDeviceName + Resources.StringTable.GetString357() + Interlocked.Read(ref audioEndpoint.sinkFramesReceived);
            }
        }

        internal void SetMuted(bool muted)
        {
            if (audioEndpoint != null) audioEndpoint.silenceSource = muted;
        }

        /// <summary>
        /// Without a user agent this completes immediately and sends nothing.
        /// </summary>
        internal Task SendDtmfAsync(byte tone)
            => userAgent != null ? userAgent.SendDtmf(tone) : Task.FromResult(0);

        /// <summary>
        /// Order matters. The call is ended while the transport still exists, registration is
        /// nulled before Stop so its handlers ignore the removal event, and the transport is shut
        /// down last.
        /// </summary>
        internal void Teardown()
        {
            generation++;
            HangUp();
            IsRegistered = false;

            if (registration != null)
            {
                SIPRegistrationUserAgent stoppedRegistration = registration;
                registration = null;
                stoppedRegistration.Stop(true);
            }

            if (userAgent != null)
            {
                userAgent.Dispose();
                userAgent = null;
            }

            if (transport != null)
            {
                transport.Shutdown();
                transport = null;
            }

            RaiseStatus(Resources.StringTable.GetString358());
        }

        /// <summary>
        /// Repeated calls do nothing. disposed also makes a pending StartAsync abandon its work.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;

            Teardown();
        }

        #region SIPTransport event handlers

        /// <summary>
        /// Only INVITEs are traced, with endpoints and selected SDP lines.
        /// </summary>
        private void OnRequestOut(SIPEndPoint localEndPoint, SIPEndPoint remoteEndPoint, SIPRequest request)
        {
            if (request.Method == SIPMethodsEnum.INVITE)
            {
                traceHandlers?.Invoke(Resources.StringTable.GetString359() + localEndPoint + Resources.StringTable.GetString360() + remoteEndPoint);
                TraceSdp(request.Body);
            }
        }

        #endregion

        #region SIPUserAgent event handlers

        private void OnCallTrying(ISIPClientUserAgent agent, SIPResponse response)
            => UpdateCallState(Resources.StringTable.GetString361(), response);

        private void OnCallRinging(ISIPClientUserAgent agent, SIPResponse response)
            => UpdateCallState(Resources.StringTable.GetString362(), response);

        private void OnCallAnswered(ISIPClientUserAgent agent, SIPResponse response)
        {
            TraceSdp(response.Body);
            UpdateCallState(Resources.StringTable.GetString346(), response);
        }

        /// <summary>
        /// 486 maps to busy, and 408 or 480 map to the unanswered state. Without a response, status
        /// None and a fixed reason are recorded.
        /// </summary>
        private void OnCallFailed(ISIPClientUserAgent agent, string error, SIPResponse response)
            => FinishCall(response != null && response.Status == SIPResponseStatusCodesEnum.BusyHere ? Resources.StringTable.GetString365() : response != null && (response.Status == SIPResponseStatusCodesEnum.RequestTimeout || response.Status == SIPResponseStatusCodesEnum.TemporarilyUnavailable) ? Resources.StringTable.GetString364() : Resources.StringTable.GetString363(), (int)(response == null ? SIPResponseStatusCodesEnum.None : response.Status), response == null ? Resources.StringTable.GetString366() : response.ReasonPhrase);

        private void OnCallHungup(SIPDialogue dialogue)
            => FinishCall(Resources.StringTable.GetString68(), 0, Resources.StringTable.GetString367());

        private void OnAudioSourceError(string error)
        {
            RaiseStatus(error);
            HangUp();
        }

        /// <summary>
        /// The sink error is handled off the raising thread, unlike the source error, which hangs
        /// up inline.
        /// </summary>
        private void OnAudioSinkError(string error)
        {
            RaiseStatus(error);
            Task.Run(HangUpInBackground);
        }

        #endregion

        #region VoIPMediaSession event handlers

        private void OnRtpPacketReceived(IPEndPoint remoteEndPoint, SDPMediaTypesEnum mediaType, RTPPacket packet)
        {
            // Only the first packet of a call is traced, since the counter is reset to zero per
            // call.
            if (Interlocked.Increment(ref rtpPacketsReceived) == 1L)
                traceHandlers?.Invoke(Resources.StringTable.GetString368() + remoteEndPoint + Resources.StringTable.GetString369() + mediaType + Resources.StringTable.GetString370() + packet.Header.PayloadType);
        }

        private void OnAudioFormatsNegotiated(List<AudioFormat> formats)
        {
            lock (stateLock)
                if (currentRecord != null)
                {
                    // The negotiated codecs are stored on the record and published immediately.
                    currentRecord.Codecs = string.Join(Resources.StringTable.GetString371(), formats.Select(format => format.Codec.ToString()));

                    PublishRecord();
                }
        }

        #endregion

        private void HangUpInBackground()
            => HangUp();
    }
}
