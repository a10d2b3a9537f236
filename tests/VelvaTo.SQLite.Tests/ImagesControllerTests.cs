/*
 * Checks that converting a PDF at a path that does not exist returns InternalServerError with the
 * exception in Message. The test uses an empty temp folder and removes it afterwards.
 */
using System;
using System.IO;
using System.Net;
using VelvaTo.SQLite.Controllers;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class ImagesControllerTests
    {
        [Fact]
        public void ConvertPDFToBMP_AnswersAnErrorForAMissingFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "images-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            try
            {
                var result = new ImagesController(null).ConvertPDFToBMP(Path.Combine(folder, "missing.pdf"));

                Assert.Equal(HttpStatusCode.InternalServerError, result.Status);
                // Message carries an Exception object, not only text.
                Assert.IsAssignableFrom<Exception>(result.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
