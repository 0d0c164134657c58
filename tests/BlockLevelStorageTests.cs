using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>What the server holds of a block-level file, restored by the wizard.</summary>
    public class BlockLevelStorageTests
    {
        [Fact]
        public void ABlockLevelFileSentOnlyAsItsBaseIsRestoredFromTheBase()
        {
            TestEnv.Start();
            byte[] content = TestEnv.Bytes(50000, 11);
            TestEnv.WriteBytes("m-big-1/blocklevel/C/Blocks/first.vhd/base", content);
            string target = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            using (var host = RestoreTests.StartRestore("big@test.local", "bigpass1", f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = target;
            }, "C/Blocks"))
                RestoreTests.WaitFinished(host);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(target, "C/Blocks/first.vhd")));
        }
    }
}
