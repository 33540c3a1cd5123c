/*
 * Tracks the offset between the PC and device clocks as NodaTime instants, computed as PC minus
 * device. GetCorrection shifts a device time by that offset only while it exceeds five minutes in
 * either direction. A device clock change moves the stored device time and recomputes the offset.
 * HasHadMoreThanAllowedTimeDifference stays true once any offset has exceeded the tolerance.
 */
namespace Valrolin.mylife.Client.DeviceImport
{
    using NodaTime;
    using System;

    public class cTimeCorrector
    {
        private Instant mdtDevice;
        private Instant mdtPc;
        private Duration moCurrentTimeDifference;
        private readonly Duration moTimeDifferenceTolerance = Duration.FromMinutes(5L);

        public cTimeCorrector(Instant ldtPc, Instant ldtDevice)
        {
            this.mdtPc = ldtPc;
            this.mdtDevice = ldtDevice;
            this.UpdateTimeDifference();
        }

        public Instant GetCorrection(Instant pdtValue)
        {
            if (this.HasMoreThanAllowedTimeDifference())
            {
                // Example: with the PC 10 minutes ahead of the device, a value gets 10 minutes
                // added; with 3 minutes, nothing changes.
                return pdtValue.Plus(this.CurrentTimeDifference);
            }
            return pdtValue;
        }

        public void OnDeviceTimeChanged(Instant pdtEventTime, Instant pdtNewTime)
        {
            // Example: a device change from T to T+1h gives +1h, so the stored device time moves
            // back 1h and the offset grows by 1h.
            Duration difference = Duration.FromTicks(pdtNewTime.ToUnixTimeTicks() - pdtEventTime.ToUnixTimeTicks());
            this.mdtDevice = this.mdtDevice.Minus(difference);
            this.UpdateTimeDifference();
        }

        private Duration CurrentTimeDifference
        {
            get
            {
                return this.moCurrentTimeDifference;
            }
            set
            {
                this.moCurrentTimeDifference = value;
                this.HasHadMoreThanAllowedTimeDifference = this.HasHadMoreThanAllowedTimeDifference || this.HasMoreThanAllowedTimeDifference();
            }
        }

        public bool HasHadMoreThanAllowedTimeDifference { get; private set; }

        private bool HasMoreThanAllowedTimeDifference()
        {
            // Strictly greater, so an offset of exactly five minutes isn't corrected.
            return (Math.Abs(this.CurrentTimeDifference.BclCompatibleTicks) > this.moTimeDifferenceTolerance.BclCompatibleTicks);
        }

        private void UpdateTimeDifference()
        {
            this.CurrentTimeDifference = Duration.FromTicks(this.mdtPc.ToUnixTimeTicks() - this.mdtDevice.ToUnixTimeTicks());
        }
    }
}
