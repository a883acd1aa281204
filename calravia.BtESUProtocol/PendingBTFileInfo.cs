using System;
using calravia.common.utils;

namespace calravia.BtESUProtocol
{
    // Until BTFileInfo reads the extra's descriptor itself (its instance method then takes over).
    internal static class PendingBTFileInfo
    {
        public static void CreateExtraXMLFileInfo(this BTFileInfo info)
        {
            throw new NotSupportedException("BTFileInfo.CreateExtraXMLFileInfo");
        }
    }
}
