/*
 * Tests that decode a mimic packed in an ar archive. Each archive is built with the ar tool on
 * PATH, and the stub ar.exe is passed to SetData. Each test gets its own temporary folder, which
 * Dispose removes with its contents, so archives and any Temp folder are checked there. The
 * archives pair a device text naming object type ABC100 with one or more mimic bodies built by
 * MimicBytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace MIMIC.Tests
{
    /// <summary>
    /// SetData(sARFile, sAR_EXE, sObjectTypeName) starts "ar.exe", which the README's test
    /// command finds in stubs/ on PATH; the archives are made with binutils ar.
    /// </summary>
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string m_sFolder = Directory.CreateTempSubdirectory("mimic").FullName;
        /// <summary>
        /// The OBJTYPE value is what the object type argument is checked against: ABC100 passes and
        /// XYZ100 is refused.
        /// </summary>
        private readonly byte[] m_aDeviceText = Encoding.ASCII.GetBytes("NAME = bay 1\nOBJTYPE = ABC100\n");
        /// <summary>
        /// One object of type 1 at (0, 0) plus the four default 6 by 5 icons, so a decode yields
        /// one object and four icons.
        /// </summary>
        private readonly byte[] m_aOneObject = new MimicBytes().Object(1, 1, 0, 0).Icons(6, 5).ToArray();

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
        }

        private static string ArExe()
        {
            string sFolder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(sFolder, "stubs", "ar.exe")))
            {
                // BaseDirectory ends in a separator, which is trimmed so GetDirectoryName yields
                // the parent rather than the same folder.
                sFolder = Path.GetDirectoryName(sFolder.TrimEnd('/'));
            }
            return Path.Combine(sFolder, "stubs", "ar.exe");
        }

        /// <summary>Packs the members, in this order and each under its own name, into an ar archive.</summary>
        private string Archive(string sName, params (string sMember, byte[] aBytes)[] members)
        {
            string sArguments = "q " + sName;
            for (int i = 0; i < members.Length; i++)
            {
                // Each member is written in its own subfolder m0, m1 and so on, so two members may
                // share a name, like the two mimic.bin files in the second test.
                string sMember = Path.Combine("m" + i, members[i].sMember);
                Directory.CreateDirectory(Path.Combine(m_sFolder, "m" + i));
                File.WriteAllBytes(Path.Combine(m_sFolder, sMember), members[i].aBytes);
                sArguments += " " + sMember;
            }
            // ar runs in the test folder so the relative member paths resolve; 'q' appends the
            // members in argument order, and WaitForExit ensures the archive is complete before it
            // is returned.
            ProcessStartInfo info = new ProcessStartInfo("ar", sArguments) { WorkingDirectory = m_sFolder, RedirectStandardError = true };
            Process.Start(info).WaitForExit();
            return Path.Combine(m_sFolder, sName);
        }

        [Fact]
        public void SetDataDecodesTheMimicOfAnArchive()
        {
            string sArchive = Archive("device.ar", ("device.txt", m_aDeviceText), ("mimic.bin", m_aOneObject));
            MIMICDecoder decoder = new MIMICDecoder();

            decoder.SetData(sArchive, ArExe(), "ABC100");

            Assert.Single(decoder.GetObjects());
            Assert.Equal(4, decoder.GetIcons().Count);
            // Decoding leaves no Temp folder behind next to the archive.
            Assert.False(Directory.Exists(Path.Combine(m_sFolder, "Temp")));
        }

        [Fact]
        public void TheFirstMimicIsDecodedAndATempFolderThatWasThereStays()
        {
            byte[] twoObjects = new MimicBytes().Object(1, 1, 0, 0).Object(2, 1, 20, 0).Icons(6, 5).ToArray();
            // The first mimic.bin holds one object and the second holds two, so the single object
            // asserted below shows that the first one was decoded.
            string sArchive = Archive("device.ar", ("mimic.bin", m_aOneObject), ("device.txt", m_aDeviceText), ("mimic.bin", twoObjects));
            Directory.CreateDirectory(Path.Combine(m_sFolder, "Temp"));
            MIMICDecoder decoder = new MIMICDecoder();

            decoder.SetData(sArchive, ArExe(), "ABC100");

            Assert.Single(decoder.GetObjects());
            Assert.True(Directory.Exists(Path.Combine(m_sFolder, "Temp")));
        }

        [Fact]
        public void SetDataRefusesAnotherDeviceTypeAndAnArchiveThatHoldsAProject()
        {
            string sArchive = Archive("device.ar", ("device.txt", m_aDeviceText), ("mimic.bin", m_aOneObject));
            Exception ex = Assert.Throws<Exception>(() => new MIMICDecoder().SetData(sArchive, ArExe(), "XYZ100"));
            Assert.Equal("incompatibleIEDTypes", ex.Message);

            // An archive whose description member is a .prj file is refused with the unpack
            // message.
            string sProject = Archive("NAME.ar", ("NAME.prj", m_aDeviceText), ("mimic.bin", m_aOneObject));
            ex = Assert.Throws<Exception>(() => new MIMICDecoder().SetData(sProject, ArExe(), "ABC100"));
            Assert.Equal("Couldn't unpack ar file", ex.Message);
        }
    }
}
