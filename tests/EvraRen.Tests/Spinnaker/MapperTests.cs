using System.Xml.Linq;
using NUnit.Framework;
using SpinnakerNET.GenApi;
using SpinnakerNET.GUI.WPFControls;

namespace EvraRen.Tests.Spinnaker
{
    /// <summary>
    /// The rule the property grid and the layout parser bind each camera feature to its control
    /// by: a Control of the GUI layout naming the feature decides, else the feature's interface.
    /// </summary>
    [TestFixture]
    public class MapperTests
    {
        [Test]
        public void ControlTypeComesFromTheLayoutElseFromTheNodeInterface()
        {
            NodeMap map = new NodeMap();
            map.Add(new Float("ExposureTime", 1000, 10, 30000));
            map.Add(new Float("Gain", 0, 0, 24));
            map.Add(new Integer("Width", 640, 16, 1280, 4));
            map.Add(new IntReg("GevSCPSPacketSize", 1500, 576, 9000));
            map.Add(new BoolNode("ReverseX", false));
            map.Add(new Enumeration("PixelFormat", AccessMode.RW, new EnumEntry("Mono8", 0)));
            map.Add(new Command("AcquisitionStart", null));
            map.Add(new StringNode("DeviceUserID", "", AccessMode.RW));
            map.Add(new Category("Root"));
            XElement layout = XElement.Parse(
                "<GUI><Control ControlType=\"LogSlider\"><NodeToControl>ExposureTime</NodeToControl></Control></GUI>");

            Mapper mapper = new Mapper(layout, map);

            Assert.That(mapper.DetermineControlTypeFromNodeName("ExposureTime"), Is.EqualTo(ControlType.logslider));
            Assert.That(mapper.DetermineControlTypeFromNodeName("Gain"), Is.EqualTo(ControlType.slider));
            Assert.That(mapper.DetermineControlTypeFromNodeName("Width"), Is.EqualTo(ControlType.slider));
            // Not by the value type: IntReg gives an edit box, while Integer gives a slider.
            Assert.That(mapper.DetermineControlTypeFromNodeName("GevSCPSPacketSize"), Is.EqualTo(ControlType.editbox));
            Assert.That(mapper.DetermineControlTypeFromNodeName("ReverseX"), Is.EqualTo(ControlType.checkbox));
            Assert.That(mapper.DetermineControlTypeFromNodeName("PixelFormat"), Is.EqualTo(ControlType.combobox));
            Assert.That(mapper.DetermineControlTypeFromNodeName("AcquisitionStart"), Is.EqualTo(ControlType.button));
            Assert.That(mapper.DetermineControlTypeFromNodeName("DeviceUserID"), Is.EqualTo(ControlType.editbox));
            // A category gets no control. An unknown name gives undefined rather than an error.
            Assert.That(mapper.DetermineControlTypeFromNodeName("Root"), Is.EqualTo(ControlType.undefined));
            Assert.That(mapper.DetermineControlTypeFromNodeName("NoSuchFeature"), Is.EqualTo(ControlType.undefined));
        }
    }
}
