// Stand-in for the Windows Media Player ActiveX control (AxWMPLib) and its types (WMPLib), which need
// COM and Windows. It makes no sound and no picture: it keeps the URL, the state and the position,
// reads the duration with TagLibSharp, ends the media at its duration, and writes each change of
// state, with the URL, to standard output. A file whose duration cannot be read does not play.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using WMPLib;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined, wmppsStopped, wmppsPaused, wmppsPlaying, wmppsScanForward, wmppsScanReverse, wmppsBuffering,
        wmppsWaiting, wmppsMediaEnded, wmppsTransitioning, wmppsReady, wmppsReconnecting, wmppsLast
    }

    public interface IWMPControls
    {
        double currentPosition { get; set; }
        void play();
        void pause();
        void stop();
    }

    public interface IWMPMedia
    {
        double duration { get; }
    }
}

namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_KeyUpEventHandler(object sender, _WMPOCXEvents_KeyUpEvent e);

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public class _WMPOCXEvents_KeyUpEvent
    {
        public short nKeyCode;
        public short nShiftState;
        public _WMPOCXEvents_KeyUpEvent(short nKeyCode, short nShiftState) { this.nKeyCode = nKeyCode; this.nShiftState = nShiftState; }
    }

    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPControls, IWMPMedia
    {
        private readonly Timer timer = new Timer();
        private readonly Stopwatch clock = new Stopwatch();
        private string url = "";
        private double position, length;
        private WMPPlayState state = WMPPlayState.wmppsUndefined;

        public AxHost.State OcxState { get; set; }
        public IWMPControls Ctlcontrols { get { return this; } }
        public IWMPMedia currentMedia { get { return this; } }
        public WMPPlayState playState { get { return state; } }
        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_KeyUpEventHandler KeyUpEvent;

        public AxWindowsMediaPlayer()
        {
            timer.Interval = 100;
            timer.Tick += delegate
            {
                if (state == WMPPlayState.wmppsPlaying && currentPosition >= length)
                {
                    clock.Reset();
                    position = length;
                    SetState(WMPPlayState.wmppsMediaEnded);
                }
            };
        }

        public void BeginInit() { }
        public void EndInit() { }

        public string URL
        {
            get { return url; }
            set
            {
                url = value;
                clock.Reset();
                position = 0;
                SetState(WMPPlayState.wmppsTransitioning);
                try
                {
                    using (TagLib.File file = TagLib.File.Create(url)) length = file.Properties.Duration.TotalSeconds;
                }
                catch (Exception)
                {
                    length = 0;
                }
                SetState(WMPPlayState.wmppsReady);
            }
        }

        public double duration { get { return length; } }

        public double currentPosition
        {
            get { return position + clock.Elapsed.TotalSeconds; }
            set
            {
                position = value;
                if (clock.IsRunning) clock.Restart(); else clock.Reset();
            }
        }

        public void play()
        {
            if (length > 0 && state != WMPPlayState.wmppsPlaying)
            {
                clock.Start();
                timer.Start();
                SetState(WMPPlayState.wmppsPlaying);
            }
        }

        public void pause()
        {
            if (state == WMPPlayState.wmppsPlaying)
            {
                clock.Stop();
                SetState(WMPPlayState.wmppsPaused);
            }
        }

        public void stop()
        {
            clock.Reset();
            position = 0;
            SetState(WMPPlayState.wmppsStopped);
        }

        private void SetState(WMPPlayState newState)
        {
            if (state == newState) return;
            state = newState;
            Console.WriteLine("player: " + state + " " + url);
            if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (KeyUpEvent != null) KeyUpEvent(this, new _WMPOCXEvents_KeyUpEvent((short)e.KeyCode, (short)((int)e.Modifiers >> 16)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
