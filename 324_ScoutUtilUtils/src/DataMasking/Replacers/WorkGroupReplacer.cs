/*
 * Masks organizational unit names by whole-token matching instead of substring replacement: the
 * full text or a dot-separated segment must equal a target, ignoring case, and the replacement is
 * returned in lowercase.
 */
using System.Linq;

namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class WorkGroupReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.WorkGroupReplacer;
        public WorkGroupReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.WorkGroupMask;
            this.defaultMask = Global.DefaultWorkGroupMask;
        }

        public override string Replace(string text)
        {
            // 将OU=name1， OU=name2, name1， name2分别替换为OU=name1a， OU=name2b, name1a， name2b
            var sortedReplacementDict = from item in replacementDict orderby item.Key.Length descending select item;
            foreach (var item in sortedReplacementDict)
            {
                // 将OU=test和test分开对待
                var targetTxt = item.Key.Trim().ToLower();
                var targetValue = replacementDict[targetTxt].ToLower();

                // An entry whose replacement equals its target ends the whole call with the text
                // unchanged.
                if (targetTxt == targetValue)
                {
                    return text;
                }

                // OU=name1，OU=name2的情况
                if (text.Trim().ToLower() == targetTxt)
                {
                    return targetValue;
                }

                // OU=name1.Service.local的情况, 将其转成OU=name1a.Service.local
                if (text.Trim().Split('.').Length > 1)
                {
                    var tempList = text.Split('.');
                    foreach (var word in tempList)
                    {
                        // 需要替换的是非.包裹起来的完全相同的文本
                        if (word.ToLower() == targetTxt)
                        {
                            text = text.Replace(word, targetValue);
                        }
                    }
                    // 说明已经找到对应的OU，直接返回
                    break;
                }
                
            }

            return text;
        }
    }
}
