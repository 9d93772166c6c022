/*
 * Language choices whose names LocalizationScript turns into XML tags, changing zh_Hans and pt_BR
 * to zh-Hans and pt-BR.
 */
using System;

[Serializable]
public enum Languages
{
    en,
    fr,
    it,
    de,
    es,
    da,
    ja,
    ko,
    zh_Hans,
    pt_BR,
    pl,
    ru,
    ga,
    tu,
    ar
}
