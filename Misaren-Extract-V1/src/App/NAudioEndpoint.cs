/*
 * Connects a local microphone and speaker to a SIPSorcery audio session, using only the PCMU and
 * PCMA codecs. On the capture side, WaveInEvent delivers 8 kHz, 16-bit mono buffers to
 * OnWaveInDataAvailable, which converts them to shorts. It then hands them to
 * ExternalAudioSourceRawSample to be metered, optionally silenced, encoded and raised as source
 * events. On the playback side, GotEncodedMediaFrame decodes each incoming frame and queues the
 * bytes into a BufferedWaveProvider that a shared-mode WASAPI output drains. syncRoot guards the
 * device and buffer fields across start, close, enqueue and test-tone calls. Frames that arrive
 * before StartAudioSink, or after CloseAudioSink, are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Selection;
using Resources;
using SIPSorcery.Media;
using SIPSorceryMedia.Abstractions;

namespace App
{
    internal sealed class NAudioEndpoint : IAudioSource, IAudioSink, IDisposable
    {
        /// <summary>
        /// waveIn and waveOut are null whenever capture or playback is closed, and the Start
        /// methods use that null check as their "already running" test.
        /// </summary>
        private NAudio.Wave.WaveInEvent waveIn;
        private NAudio.Wave.WasapiOut waveOut;
        private NAudio.CoreAudioApi.MMDevice renderDevice;
        private NAudio.Wave.BufferedWaveProvider playbackBuffer;

        /// <summary>
        /// Starts as the encoder's PCMU/PCMA subset and can only shrink, through RestrictFormats;
        /// sourceFormat begins as its first entry.
        /// </summary>
        private List<AudioFormat> formats;
        private AudioFormat sourceFormat;
        private bool isPaused, isDisposed;
        /// <summary>
        /// Private, so handlers are attached only through AddAudioLevelHandler and
        /// RemoveAudioLevelHandler.
        /// </summary>
        private event Action<float> AudioLevelChanged;

        public event EncodedSampleDelegate OnAudioSourceEncodedSample;

        public event Action<EncodedAudioFrame> OnAudioSourceEncodedFrameReady;

        public event RawAudioSampleDelegate OnAudioSourceRawSample;

        public event SourceErrorDelegate OnAudioSourceError;

        public event SourceErrorDelegate OnAudioSinkError;


        /// <summary>
        /// One encoder instance serves both the capture (EncodeAudio) and playback (DecodeAudio)
        /// paths.
        /// </summary>
        private readonly AudioEncoder encoder = new AudioEncoder(false, false);
        private readonly object syncRoot = new object();
        /// <summary>
        /// When set, captured samples are zeroed after the level is reported, so a level meter
        /// still moves while the peer hears silence.
        /// </summary>
        internal bool silenceSource;
        internal bool isMuted;
        /// <summary>
        /// The counters are updated with Interlocked because the capture and receive callbacks run
        /// on device and network threads.
        /// </summary>
        internal long sourceSamplesSent;
        internal string lastError = StringTable.GetString12();
        internal long sinkFramesReceived;
        internal string sinkDeviceName = StringTable.GetString12();
        internal long sinkBytesReceived;
        /// <summary>
        /// A negative renderDeviceIndex makes StartAudioSink use the default communications
        /// endpoint; formats[0] throws if the encoder offers neither codec.
        /// </summary>
        internal NAudioEndpoint(int waveInDeviceIndex, int renderDeviceIndex)
        {
            this.waveInDeviceIndex = waveInDeviceIndex;
            this.renderDeviceIndex = renderDeviceIndex;
            formats = encoder.SupportedFormats.Where(f => f.Codec == AudioCodecsEnum.PCMU || f.Codec == AudioCodecsEnum.PCMA).ToList();

            sourceFormat = formats[0];
        }

        private readonly int waveInDeviceIndex;

        private readonly int renderDeviceIndex;

        internal void AddAudioLevelHandler(Action<float> handler)
        {
            AudioLevelChanged += handler;
        }

        internal void RemoveAudioLevelHandler(Action<float> handler)
        {
            AudioLevelChanged -= handler;
        }

        /// <summary>
        /// Each array position equals the WaveInEvent device number, so an index from
        /// FindDeviceIndex can be passed straight to the constructor.
        /// </summary>
        internal static string[] GetWaveInDeviceNames() => Enumerable.Range(0, NAudio.Wave.WaveInEvent.DeviceCount).Select(i => NAudio.Wave.WaveInEvent.GetCapabilities(i).ProductName).ToArray();

        /// <summary>
        /// Returns active render endpoints in enumeration order, the same order StartAudioSink
        /// indexes into.
        /// </summary>
        internal static string[] GetRenderDeviceNames()
        {
            using var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();

            var devices = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);

            return devices.Select(d => d.FriendlyName).ToArray();
        }
        /// <summary>
        /// An exact match wins; otherwise the name must be a case-insensitive prefix of exactly one
        /// entry. With names ["Headset A","Headset B","Speakers"], "speak" returns 2, while
        /// "Headset" (two matches) and "Mic" (none) both throw. A blank name returns -1, which
        /// selects the default device.
        /// </summary>
        internal static int FindDeviceIndex(string[] names, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return -1;

            var index = Array.IndexOf(names, name);

            if (index == -1)
            {
                var matches = names.Select((n, i) => Tuple.Create(n, i)).Where(p => p.Item1.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToArray();

                switch (matches.Length)
                {
                    case 1:
                        return matches[0].Item2;
                    default:
                        throw new InvalidOperationException(StringTable.GetString226());
                }
            }

            return index;
        }

        /// <summary>
        /// Copies are returned so callers cannot change the internal list.
        /// </summary>
        public List<AudioFormat> GetAudioSourceFormats() => formats.ToList();

        public List<AudioFormat> GetAudioSinkFormats() => formats.ToList();

        /// <summary>
        /// Not checked against formats; any format the encoder accepts is used for later frames.
        /// </summary>
        public void SetAudioSourceFormat(AudioFormat audioFormat)
        {
            sourceFormat = audioFormat;
        }

        /// <summary>
        /// Deliberately empty: decoding uses the format carried by each received frame.
        /// </summary>
        public void SetAudioSinkFormat(AudioFormat audioFormat) { }

        /// <summary>
        /// A filter that rejects everything leaves the list empty, and sourceFormat is not changed.
        /// </summary>
        public void RestrictFormats(Func<AudioFormat, bool> filter)
        {
            formats = formats.Where(filter).ToList();
        }

        public bool HasEncodedAudioSubscribers() => OnAudioSourceEncodedSample != null || OnAudioSourceEncodedFrameReady != null;

        public bool IsAudioSourcePaused() => isPaused;

        /// <summary>
        /// Repeated calls while capturing, or calls after Dispose, return without effect. At 8000
        /// Hz with 20 ms buffers, each callback carries 160 samples (320 bytes), and three buffers
        /// are kept queued.
        /// </summary>
        public Task StartAudio()
        {
            lock (syncRoot)
            {
                if (isDisposed || waveIn != null) return Task.FromResult(0);
                if (NAudio.Wave.WaveInEvent.DeviceCount == 0) throw new InvalidOperationException(StringTable.GetString227());

                waveIn = new NAudio.Wave.WaveInEvent
                {
                    DeviceNumber = waveInDeviceIndex,
                    WaveFormat = new NAudio.Wave.WaveFormat(8000, 16, 1),
                    BufferMilliseconds = 20,
                    NumberOfBuffers = 3
                };

                waveIn.DataAvailable += OnWaveInDataAvailable;
                waveIn.RecordingStopped += OnRecordingStopped;

                try
                {
                    waveIn.StartRecording();
                }
                catch
                {
                    // Resets the field so the waveIn != null guard does not block a later retry.
                    waveIn.Dispose();
                    waveIn = null;
                    throw;
                }
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs on the capture thread without the lock; pausing only discards buffers here while
        /// the device keeps recording.
        /// </summary>
        public void ExternalAudioSourceRawSample(AudioSamplingRatesEnum samplingRate, uint durationMilliseconds, short[] sample)
        {
            if (isPaused || isDisposed) return;

            // Each sample is cast to int before Math.Abs, because Math.Abs(short.MinValue) throws.
            // For example, a peak of -16384 gives a level of 0.5.
            AudioLevelChanged?.Invoke(sample.Length == 0 ? 0f : sample.Max(x => Math.Abs((int)x)) / 32768f);

            if (silenceSource) Array.Clear(sample, 0, sample.Length);

            OnAudioSourceRawSample?.Invoke(samplingRate, durationMilliseconds, sample);

            var encoded = encoder.EncodeAudio(sample, sourceFormat);

            // sourceSamplesSent counts only encoded samples that had a subscriber; the second
            // argument passed is the sample count, for example 160 for 20 ms.
            if (OnAudioSourceEncodedSample != null)
            {
                OnAudioSourceEncodedSample((uint)sample.Length, encoded);
                Interlocked.Increment(ref sourceSamplesSent);
            }

            OnAudioSourceEncodedFrameReady?.Invoke(new EncodedAudioFrame(0, sourceFormat, durationMilliseconds, encoded));
        }

        /// <summary>
        /// Enumeration of active render endpoints happens on every start, so an index beyond the
        /// current count throws. A muted device, or one with its volume below 0.001, is rejected
        /// before any output is created, and isMuted stays true for callers to read.
        /// </summary>
        public Task StartAudioSink()
        {
            lock (syncRoot)
            {
                if (isDisposed || waveOut != null) return Task.FromResult(0);

                using (var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator())
                {
                    var devices = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);

                    if (renderDeviceIndex >= devices.Count) throw new InvalidOperationException(StringTable.GetString228());

                    // A device kept from an earlier start that failed is released first.
                    renderDevice?.Dispose();
                    renderDevice = renderDeviceIndex < 0
                        ? enumerator.GetDefaultAudioEndpoint(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.Role.Communications)
                        : devices[renderDeviceIndex];
                }

                sinkDeviceName = renderDevice.FriendlyName;

                isMuted = renderDevice.AudioEndpointVolume.Mute || renderDevice.AudioEndpointVolume.MasterVolumeLevelScalar < 0.001f;

                if (isMuted) throw new InvalidOperationException(StringTable.GetString229() + sinkDeviceName + StringTable.GetString230());

                // One second at 8 kHz, 16-bit is 16000 bytes; overflowing data is discarded, and
                // ReadFully pads with silence so the output keeps running while the buffer is
                // empty.
                playbackBuffer = new NAudio.Wave.BufferedWaveProvider(new NAudio.Wave.WaveFormat(8000, 16, 1))
                {
                    BufferDuration = TimeSpan.FromSeconds(1),
                    DiscardOnBufferOverflow = true,
                    ReadFully = true
                };

                try
                {
                    // Shared mode with event sync and 80 ms latency. On failure, the partial
                    // output and buffer are cleared so a later start can retry.
                    waveOut = new NAudio.Wave.WasapiOut(renderDevice, NAudio.CoreAudioApi.AudioClientShareMode.Shared, true, 80);

                    waveOut.PlaybackStopped += OnPlaybackStopped;
                    waveOut.Init(playbackBuffer);
                    waveOut.Play();
                }
                catch
                {
                    waveOut?.Dispose();
                    waveOut = null;
                    playbackBuffer = null;
                    throw;
                }
            }

            return Task.FromResult(0);
        }
        /// <summary>
        /// Decode errors and buffer errors are reported through OnAudioSinkError, giving only the
        /// exception type name, and are never rethrown to the caller.
        /// </summary>
        public void GotEncodedMediaFrame(EncodedAudioFrame encodedMediaFrame)
        {
            try
            {
                var pcm = encoder.DecodeAudio(encodedMediaFrame.EncodedAudio, encodedMediaFrame.AudioFormat);

                Interlocked.Increment(ref sinkFramesReceived);
                Interlocked.Add(ref sinkBytesReceived, pcm.Length);

                // Each decoded short becomes two bytes, so 160 samples become 320 bytes.
                var pcmBytes = new byte[pcm.Length * 2];
                Buffer.BlockCopy(pcm, 0, pcmBytes, 0, pcmBytes.Length);

                // The lock keeps CloseAudioSink from clearing playbackBuffer between the null
                // check and AddSamples.
                lock (syncRoot)
                {
                    if (playbackBuffer != null && !isDisposed) playbackBuffer.AddSamples(pcmBytes, 0, pcmBytes.Length);
                }
            }
            catch (Exception ex)
            {
                lastError = StringTable.GetString231() + ex.GetType().Name + StringTable.GetString232();
                OnAudioSinkError?.Invoke(lastError);
            }
        }

        /// <summary>
        /// Ignores the RTP header fields and treats the payload as 20 ms in the current source
        /// format.
        /// </summary>
        [Obsolete("Use GotEncodedMediaFrame instead.")]
        public void GotAudioRtp(System.Net.IPEndPoint remoteEndPoint, uint ssrc, uint seqnum, uint timestamp, int payloadID, bool marker, byte[] payload) => GotEncodedMediaFrame(new EncodedAudioFrame(0, sourceFormat, 20, payload));

        public Task PauseAudio()
        {
            isPaused = true;
            return Task.FromResult(0);
        }

        public Task ResumeAudio()
        {
            isPaused = false;
            return Task.FromResult(0);
        }
        /// <summary>
        /// Only the output pauses; incoming frames keep filling the buffer until its overflow
        /// discards them.
        /// </summary>
        public Task PauseAudioSink()
        {
            lock (syncRoot) waveOut?.Pause();
            return Task.FromResult(0);
        }

        public Task ResumeAudioSink()
        {
            lock (syncRoot) waveOut?.Play();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Clears waveIn so a later StartAudio can open the device again.
        /// </summary>
        public Task CloseAudio()
        {
            lock (syncRoot)
            {
                if (waveIn != null)
                {
                    waveIn.StopRecording();
                    waveIn.Dispose();
                    waveIn = null;
                }
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// The device is released as well, so the next StartAudioSink enumerates endpoints and
        /// checks the mute state again.
        /// </summary>
        public Task CloseAudioSink()
        {
            lock (syncRoot)
            {
                if (waveOut != null)
                {
                    waveOut.Stop();
                    waveOut.Dispose();
                    waveOut = null;
                    playbackBuffer = null;
                }

                if (renderDevice != null)
                {
                    renderDevice.Dispose();
                    renderDevice = null;
                }
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// At 8 kHz there are 8 samples per millisecond, so 160 samples give a duration of 20 ms.
        /// Exceptions thrown by subscribers downstream are also caught here and become a source
        /// error.
        /// </summary>
        private void OnWaveInDataAvailable(object sender, NAudio.Wave.WaveInEventArgs e)
        {
            try
            {
                var samples = new short[e.BytesRecorded / 2];
                Buffer.BlockCopy(e.Buffer, 0, samples, 0, e.BytesRecorded);
                ExternalAudioSourceRawSample(AudioSamplingRatesEnum.Rate8KHz, (uint)(samples.Length / 8), samples);
            }
            catch (Exception)
            {
                OnAudioSourceError?.Invoke(StringTable.GetString233());
            }
        }

        private void OnRecordingStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            // Only a stop caused by an exception is reported; a normal StopRecording raises
            // nothing.
            if (e.Exception != null) OnAudioSourceError?.Invoke(StringTable.GetString234());
        }

        private void OnPlaybackStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            // Errors are not reported once Dispose has begun.
            if (e.Exception != null && !isDisposed)
            {
                lastError = StringTable.GetString235() + e.Exception.GetType().Name + StringTable.GetString232();
                OnAudioSinkError?.Invoke(lastError);
            }
        }

        /// <summary>
        /// Plays a 0.5 s tone at 440 Hz: 4000 samples at 8 kHz, with amplitude 4000 (about 12% of
        /// full scale). It then waits 650 ms so the tone and the 80 ms output latency can drain
        /// before the sink is closed.
        /// </summary>
        internal async Task PlayTestTone()
        {
            // A sink that is already playing, such as a call's, is left open afterwards.
            bool wasPlaying;
            lock (syncRoot) wasPlaying = waveOut != null;
            await StartAudioSink();

            var samples = new short[4000];
            for (var i = 0; i < samples.Length; i++)
                samples[i] = (short)(4000 * Math.Sin(2 * Math.PI * 440 * i / 8000));

            var pcmBytes = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, pcmBytes, 0, pcmBytes.Length);
            lock (syncRoot)
            {
                playbackBuffer.BufferDuration = TimeSpan.FromSeconds(1);
                playbackBuffer.AddSamples(pcmBytes, 0, pcmBytes.Length);
            }
            await Task.Delay(650);
            if (!wasPlaying) await CloseAudioSink();
        }

        /// <summary>
        /// isDisposed is set first so the receive path, error reporting and both Start methods stop
        /// acting. The close methods finish synchronously, so their returned tasks are already
        /// complete and are not awaited.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
            CloseAudio();
            CloseAudioSink();
        }
    }
}
