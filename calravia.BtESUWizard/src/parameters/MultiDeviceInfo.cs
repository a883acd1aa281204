using System.Collections.Generic;
using System.IO;
using System.Linq;
using calravia.common.utils;

namespace calravia.BtESUWizard.parameters
{
    /// <summary>One device's files to send (Tx) and to receive (Rx), with a rule per extra dir.</summary>
    public class MultiDeviceInfo
    {
        public MultiDeviceInfo() : this(0)
        {
        }

        public MultiDeviceInfo(int index)
        {
            Id = index;
            FileListTx = new List<BTFileInfo>();
            FileListRx = new List<BTFileInfo>();
            XtrFilesRules = new List<ExtraFileRule>();
            RestoreFiles = new List<BTFileInfo>();
        }

        public int Id { get; set; }

        public List<BTFileInfo> FileListTx { get; set; }

        public List<BTFileInfo> FileListRx { get; set; }

        public List<ExtraFileRule> XtrFilesRules { get; set; }

        /// <summary>The extras and configuration kept to restore a device.</summary>
        public List<BTFileInfo> RestoreFiles { get; set; }

        public void ResetRxFileList()
        {
            FileListRx.Clear();
        }

        /// <summary>Asks for the configuration on receive.</summary>
        public void SetCfgFileRxConf()
        {
            FileListRx.Add(new BTFileInfo());
        }

        public void SetCfgFileRx(BTFileInfo fileInfo, ExtraFileRule.RxActionVal action, string dir)
        {
            fileInfo.IsExtra = true;
            FileListRx.Add(fileInfo);
            GetRule(dir).RxAction = action;
        }

        /// <summary>The restore files are the zips of binFolder; with reset the files to send and their choices are cleared.</summary>
        public void SetCfgRestoreFiles(string binFolder, string extraPwd, string confPwd, bool reset)
        {
            if (reset)
            {
                FileListTx.Clear();
                XtrFilesRules.ForEach(r => r.Send = false);
            }
            RestoreFiles = !Directory.Exists(binFolder) ? new List<BTFileInfo>() : Directory.GetFiles(binFolder, "*.zip")
                .Select(f => new BTFileInfo(binFolder, Path.GetFileName(f), Path.GetFileName(f) == "conf.zip" ? confPwd : extraPwd, Path.GetFileName(f) != "conf.zip")).ToList();
        }

        /// <summary>Queues an extra, to be sent when send is set.</summary>
        public void SetCfgFileTx(BTFileInfo fileInfo, ExtraFileRule.TxActionVal action, bool send, string dir)
        {
            FileListTx.Add(fileInfo);
            ExtraFileRule rule = GetRule(dir);
            rule.TxAction = action;
            rule.Send = send;
        }

        /// <summary>Queues the configuration.</summary>
        public void SetCfgFileTx(BTFileInfo fileInfo, ExtraFileRule.TxActionVal action)
        {
            SetCfgFileTx(fileInfo, action, true, ExtraFileRule.ConfDir.ToString());
        }

        private ExtraFileRule GetRule(string dir)
        {
            ExtraFileRule rule = XtrFilesRules.Find(r => r.Dir == int.Parse(dir));
            if (rule == null)
            {
                rule = new ExtraFileRule { Dir = int.Parse(dir) };
                XtrFilesRules.Add(rule);
            }
            return rule;
        }
    }

    /// <summary>What to do with one extra dir: query or fetch it on receive, whether to send it, what it depends on.</summary>
    public class ExtraFileRule
    {
        /// <summary>The dir of the rule that stands for the configuration itself.</summary>
        public const int ConfDir = -1;

        public enum RxActionVal
        {
            getInfo,
            getFile
        }

        public enum TxActionVal
        {
            Append
        }

        public int Dir { get; set; }

        public RxActionVal RxAction { get; set; }

        public TxActionVal TxAction { get; set; }

        public bool Send { get; set; }

        /// <summary>The configuration must follow this extra.</summary>
        public bool ConfDependent { get; set; }

        public List<int> Dependencies { get; set; }

        public void ForceSend()
        {
            Send = true;
        }
    }

    /// <summary>Answers about a device's rules.</summary>
    public class ExtraFilesRules
    {
        private List<ExtraFileRule> _rules = new List<ExtraFileRule>();

        public void SetList(List<ExtraFileRule> rules)
        {
            _rules = rules;
        }

        public bool IsExtraToSend(int dir)
        {
            ExtraFileRule rule = _rules.Find(r => r.Dir == dir);
            return rule != null && rule.Send;
        }

        public List<int> GetDependecies(int dir)
        {
            ExtraFileRule rule = _rules.Find(r => r.Dir == dir);
            return rule == null ? null : rule.Dependencies;
        }

        public bool IsExtraConfDependent(int dir)
        {
            ExtraFileRule rule = _rules.Find(r => r.Dir == dir);
            return rule != null && rule.ConfDependent;
        }

        public bool IsConfToSend()
        {
            return IsExtraToSend(ExtraFileRule.ConfDir);
        }

        /// <summary>An extra the device reports as incompatible replaces the device's whatever its id.</summary>
        public bool RequiresIDCheck(int dir, List<string> incompatibleDirs)
        {
            return !incompatibleDirs.Contains(dir.ToString());
        }
    }
}
