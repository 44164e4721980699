/*
 * A validation rule that rejects null and, for strings, empty or whitespace-only text. Any other
 * non-null value passes.
 */
namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 不能为空字符串
    /// </summary>
    public class RequiredAttribute : BaseValidateAttribute
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public override string error
        {
            get
            {
                if (base.error != null)
                {
                    return base.error;
                }
                return "属性不能为空";
            }

            set
            {
                base.error = value;
            }
        }
        /// <summary>
        /// 验证
        /// </summary>
        public override bool Validate(object value)
        {
            if (value == null)
                return false;
            // Only strings get the whitespace test: "  " fails, while an int 0 or an empty
            // collection passes.
            if (value is string && string.IsNullOrWhiteSpace((string)value))
                return false;
            return true;
        }
    }
}
