/*
 * Checks that PxConfigurationGrid shows each configuration key as a property of its SelectedObject
 * through a property bag. The key's DataType sets the property type, while category and
 * description come from Add. The value is still read and stored as a string, so setting 503 as an
 * int reads back as "503" from both the manager and the bag.
 */
using System.ComponentModel;
using Velrazo.Configuration;
using Velrazo.Core.Configuration;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    public class PropertyBagTests
    {
        [Fact]
        public void ConfigurationGridShowsAndWritesKeysThroughTheBag()
        {
            PxConfigurationManager conf = new PxConfigurationManager();
            conf.Add("Porta", "502", "Rete", "Porta TCP");
            conf.ConfigurationDatas["Porta"].DataType = "System.Int32";
            PxConfigurationGrid grid = new PxConfigurationGrid();
            grid.Manager = conf;

            object record = grid.SelectedObject;
            PropertyDescriptor pd = TypeDescriptor.GetProperties(record)["Porta"];
            Assert.Equal(typeof(int), pd.PropertyType);
            Assert.Equal("Rete", pd.Category);
            Assert.Equal("Porta TCP", pd.Description);
            Assert.Equal("502", pd.GetValue(record));

            pd.SetValue(record, 503);
            Assert.Equal("503", conf["Porta"]);
            Assert.Equal("503", pd.GetValue(record));
        }
    }
}
