namespace SyneRio.Library.License.Enums
{

    // Issue a weblicence for the specific product type.
    // Result will be an xml document wit a machine licence or error.
    public enum WEB_PRODUCT_TYPES
    {
        WEB_PRODUCT_QSP = 1,
        WEB_PRODUCT_QSR = 2,
        WEB_PRODUCT_QSTutor = 3,
        WEB_PRODUCT_QSP_Maint = 4,
        WEB_PRODUCT_QSR_Maint = 5,
        WEB_PRODUCT_QSTutor_Maint = 6,
        WEB_PRODUCT_TEST = 7,
        WEB_PRODUCT_QSPDeluxe = 8,
        WEB_PRODUCT_QSPDeluxeMaint = 9,
        WEB_PRODUCT_SpanTel = 10,
        WEB_PRODUCT_Omina_full = 11,
        /// <summary>
        /// The lease values carry on from 11, so this is 12 and the last one is 18.
        /// </summary>
        WEB_PRODUCT_QSR_ANNUAL_LEASE,
        WEB_PRODUCT_QSR_MONTHLY_LEASE,
        WEB_PRODUCT_QSP_ANNUAL_LEASE,
        WEB_PRODUCT_QSP_MONTHLY_LEASE,
        WEB_PRODUCT_Omina_ANNUAL_LEASE,
        WEB_PRODUCT_Omina_MONTHLY_LEASE,
        WEB_PRODUCT_Manager_MONTHLY_LEASE
    }
}
