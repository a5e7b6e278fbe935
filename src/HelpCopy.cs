/*
 * Holds the title and body text for six help sections, which ReadFrom fills from a parsed JSON
 * dictionary with one key per field.
 */
using System.Collections.Generic;

public class HelpCopy
{
    public string faqTitle;
    public string faqBody;

    public string customerServiceTitle;
    public string customerServiceBody;

    public string termsAndConditionsTitle;
    public string termsAndConditionsBody;

    public string privacyPolicyTitle;
    public string privacyPolicyBody;

    public string customerSupportTitle;
    public string customerSupportBody;
 
    public string djWebsiteTitle;
    public string djWebsiteBody;

    /// <summary>
    /// Each field is read from the key of the same name except faqBody, which comes from
    /// "faqBody_Google". The object initializer sets all twelve fields in one expression. The order
    /// of assignment differs from the order of declaration but has no effect, since each value is
    /// independent.
    /// </summary>
    public static HelpCopy ReadFrom(Dictionary<string, object> jsonObject)
    {
        return new HelpCopy
        {
            faqTitle = jsonObject.Get("faqTitle"),
            faqBody = jsonObject.Get("faqBody_Google"),

            customerServiceTitle = jsonObject.Get("customerServiceTitle"),
            customerServiceBody = jsonObject.Get("customerServiceBody"),

            privacyPolicyTitle = jsonObject.Get("privacyPolicyTitle"),
            privacyPolicyBody = jsonObject.Get("privacyPolicyBody"),

            termsAndConditionsTitle = jsonObject.Get("termsAndConditionsTitle"),
            termsAndConditionsBody = jsonObject.Get("termsAndConditionsBody"),

            customerSupportTitle = jsonObject.Get("customerSupportTitle"),
            customerSupportBody = jsonObject.Get("customerSupportBody"),

            djWebsiteTitle = jsonObject.Get("djWebsiteTitle"),
            djWebsiteBody = jsonObject.Get("djWebsiteBody"),
        };
    }
}
