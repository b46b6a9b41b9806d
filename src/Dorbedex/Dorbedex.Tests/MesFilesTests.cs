/*
 * MesFiles.DelFile is run inside a hosted ASP.NET application. The test builds a throwaway site in
 * the temp folder, with the test DLLs in bin, the test config as web.config and three upload
 * files. It then checks which files and tmes_files rows are gone.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Dorbedex.DAL;
using Xunit;

namespace Dorbedex.Tests
{
    public class MesFilesTests
    {
        [Fact]
        public void DelFileDeletesTheListedFilesAndTheirRows()
        {
            string site = Path.Combine(Path.GetTempPath(), "dorbedex-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            Directory.CreateDirectory(Path.Combine(site, "upload"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            // Copying the test config as web.config gives the hosted application domain the same
            // connection strings.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(site, "web.config"));
            foreach (string name in new[] { "a.txt", "b.txt", "c.txt" })
                File.WriteAllText(Path.Combine(site, "upload", name), name);
            Db.Run("conn", "insert into tmes_files values (401, 'upload/a.txt'), (402, 'upload/b.txt'), (403, 'upload/c.txt')");

            SiteHost host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            // In "'401',x,402", the quoted 401 and the plain 402 are deleted, and x counts for
            // nothing, so the result is 2.
            Assert.Equal(2, host.DelFile("'401',x,402"));
            Assert.False(File.Exists(Path.Combine(site, "upload", "a.txt")));
            Assert.False(File.Exists(Path.Combine(site, "upload", "b.txt")));
            Assert.True(File.Exists(Path.Combine(site, "upload", "c.txt")));
            // wm_concat lists the ids that remain, and only 403 is left.
            Assert.Equal("403", Db.Value("select wm_concat(tmes_filesid) from tmes_files"));
            Directory.Delete(site, true);
        }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject lets the test call into the hosted application domain
    /// through a proxy.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public int DelFile(string fileid)
        {
            // Gives DelFile a current HttpContext inside the hosted site before it runs.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            return MesFiles.DelFile(fileid);
        }
    }
}
