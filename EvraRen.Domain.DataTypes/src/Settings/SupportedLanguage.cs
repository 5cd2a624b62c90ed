/*
 * Interface languages, with English as the zero default; each Description holds the language name
 * written in that language.
 */
using System.ComponentModel;
namespace EvraRen.Domain.DataTypes.Settings
{
    public enum SupportedLanguage
    {
        [Description("English")]
        English = 0,
        [Description("Čeština")]
        Czech,
        [Description("Pусский")]
        Russian,
        [Description("Polski")]
        Polish,
        [Description("Deutsch")]
        German,
        [Description("简体中文")]
        Chinese
    }
}
