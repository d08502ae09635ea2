// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors). As on the phone, once
// started it raises a reading every 20 ms on a thread of its own until it is stopped, and keeps
// the last one as CurrentValue. The phone's tilt comes from the keyboard: the arrow keys tilt it
// along X (left, right) and Y (down, up), and holding Space flicks it, its Z falling a little
// more on each reading from lying flat (-1 g).
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        /// <summary>
        /// In g, the phone's X to its right, Y to its top and Z out of its screen.
        /// </summary>
        public Vector3 Acceleration { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public class Accelerometer
    {
        /// <summary>
        /// Where readings come from; unset, the keyboard. An accelerometer keeps the source that
        /// was set when it started.
        /// </summary>
        public static Func<Vector3> Source;

        Func<Vector3> m_source;
        volatile bool m_started;

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public AccelerometerReading CurrentValue { get; private set; }

        public void Start()
        {
            m_source = Source ?? new KeyboardTilt().Read;
            Read();
            m_started = true;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "Accelerometer";
            thread.Start();
        }

        public void Stop()
        {
            m_started = false;
        }

        void Run()
        {
            while (m_started)
            {
                Thread.Sleep(20);
                Read();
                EventHandler<SensorReadingEventArgs<AccelerometerReading>> handler = CurrentValueChanged;
                if (handler != null)
                {
                    SensorReadingEventArgs<AccelerometerReading> e = new SensorReadingEventArgs<AccelerometerReading>();
                    e.SensorReading = CurrentValue;
                    handler(this, e);
                }
            }
        }

        void Read()
        {
            AccelerometerReading reading = new AccelerometerReading();
            reading.Acceleration = m_source();
            CurrentValue = reading;
        }

        class KeyboardTilt
        {
            const float Tilt = 0.06f;
            float m_z = -1;

            public Vector3 Read()
            {
                KeyboardState keys;
                try
                {
                    keys = Keyboard.GetState();
                }
                catch (Exception)
                {
                    // The game's thread was changing the keys just as this one read them.
                    keys = new KeyboardState();
                }
                m_z = keys.IsKeyDown(Keys.Space) ? m_z - 0.1f : -1;
                float x = (keys.IsKeyDown(Keys.Right) ? Tilt : 0) - (keys.IsKeyDown(Keys.Left) ? Tilt : 0);
                float y = (keys.IsKeyDown(Keys.Up) ? Tilt : 0) - (keys.IsKeyDown(Keys.Down) ? Tilt : 0);
                return new Vector3(x, y, m_z);
            }
        }
    }
}
