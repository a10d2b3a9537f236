/*
 * Tests CopyIfDifferent. With the reflection search, values move between unrelated types by
 * matching property names, including into a nested object of another type. Without it, a nested
 * object missing from the destination is assigned by reference.
 */
using VelvaTo.SQLite.Extensions;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class ObjectExtensionsTests
    {
        public class Address { public string City { get; set; } public string Zip { get; set; } }
        public class CityOnly { public string City { get; set; } }
        public class Customer { public string Name { get; set; } public Address Home { get; set; } }
        public class CustomerRow { public string Name { get; set; } public CityOnly Home { get; set; } }

        [Fact]
        public void CopyIfDifferent_CopiesBetweenTypesByReflection()
        {
            // The destination types differ from the source, and CityOnly has no Zip, so only City
            // can match.
            var row = new CustomerRow { Name = "Old", Home = new CityOnly { City = "Porto" } };

            ObjectExtensions.CopyIfDifferent(new Customer { Name = "Ana", Home = new Address { City = "Braga", Zip = "4700" } }, row, useReflectionMethodToSearchForProperties: true);

            Assert.Equal("Ana", row.Name);
            // The nested City is copied into the existing CityOnly object.
            Assert.Equal("Braga", row.Home.City);
        }

        [Fact]
        public void CopyIfDifferent_CopiesANestedObjectMissingInTheDestination()
        {
            var home = new Address { City = "Braga" };
            var destination = new Customer { Name = "Ana" };

            ObjectExtensions.CopyIfDifferent(new Customer { Name = "Ana", Home = home }, destination);

            // Assert.Same shows the source's own object was assigned, not a copy.
            Assert.Same(home, destination.Home);
        }
    }
}
