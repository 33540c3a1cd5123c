/*
 * Plain container with option and task strings and an untyped data object.
 */
using System;

namespace Dorbetia.UI.SvgCharts.WPF
{
    public class cSdxAjaxRequest
    {
        public String option { get; set; }
        public String task { get; set; }
        public Object data { get; set; }
    }
}
