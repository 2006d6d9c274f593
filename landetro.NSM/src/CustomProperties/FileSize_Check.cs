/*
 * Runs the file size check. The constructor forwards both ids to the base, and each run passes its
 * arguments and result object to Engine.WMI.Instance.FileSize.
 */
using System;
using System.Management;

using landetro.NSM.Checks;
using landetro.NSM.Checks.Results;
using landetro.NSM.Checks.CT;
using landetro.NSM.DAL;
using landetro.NSM.Engine;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    
    public class FileSize_Check : Check<FileSize_AllProperties>
    {
        public FileSize_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            Engine.WMI.Instance.FileSize(args, result);
            
        }
    }
}
