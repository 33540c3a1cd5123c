using System;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Core.Common.Tests
{
    /// <summary>
    /// The start URI the web app opens the desktop program with: the patient and the action it
    /// carries are kept for the start-up; a malformed value is ignored.
    /// </summary>
    public class cMylifeProtocolParserTests
    {
        [Fact]
        public void StartUri_SetsPatientAndAction_MalformedValuesAreIgnored()
        {
            var loPatient = Guid.NewGuid();
            cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
            cMylifeProtocolParser.STARTUP_DEVICETYPEID = -1;

            cMylifeProtocolParser.SetStartupParameter(cMylifeProtocolParser.parseParameter(
                "mylife://open?PatientOnlineGuid=" + loPatient + "&task=deviceimport&devicetypeid=7&serialnumber=A%2012/"));

            Assert.Equal(loPatient, cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID);
            Assert.Equal("deviceimport", cMylifeProtocolParser.STARTUP_TASK);
            Assert.Equal(7, cMylifeProtocolParser.STARTUP_DEVICETYPEID);
            Assert.Equal("A 12", cMylifeProtocolParser.STARTUP_SERIALNUMBER);

            cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
            cMylifeProtocolParser.SetStartupParameter(cMylifeProtocolParser.parseParameter("mylife://open?patientonlineguid=not-a-guid&broken"));

            Assert.Equal(Guid.Empty, cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID);
        }
    }
}
