/*
 * Supplies two plug-ins for a form engine plus a helper that loads embedded icons. The action,
 * when run, succeeds only if both its inputs are non-empty. Its UI emits a hidden label whose CSS
 * class carries a question number and whose text carries a value. The custom question renders a
 * button that opens a bootbox dialog holding an iframe. Closing the dialog changes a hidden field
 * and calls triggerRefresh. UpdateAttributes later reads that same field by name and stores it as
 * the question's output.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Intelledox.Action;
using Intelledox.Common;
using Intelledox.CustomQuestion;
using Intelledox.Model;
using Intelledox.QAWizard;
using Intelledox.QAWizard.Design;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Configuration;

namespace ModalForms
{
    #region Action
    class CloseModal : Intelledox.Action.ActionProvider
    {
        /// <summary>
        /// Identifies this action type when it is registered.
        /// </summary>
        private Guid _ActionTypeId = new Guid("F3EF3929-0F9C-4751-9740-83047CC590AF");
        private String _ActionTypeName = "Close Modal Form";

        /// <summary>
        /// CustomUI and Run find their inputs by matching ElementTypeId against these two GUIDs, so
        /// the registered attributes and those lookups must use the same values.
        /// </summary>
        private Guid _Attribute_KeyNumber = new Guid("F3EF3929-0F9C-4751-9740-83047CC590AF");
        private Guid _Attribute_KeyValue = new Guid("CF6FE977-E039-4DD6-984F-1BECD8DD5A9E");
    
        public override System.Guid ActionTypeID()
        {
            return _ActionTypeId;
        }

        public CloseModal()
        {
            // The type is registered before its attributes, and each attribute is registered under
            // ActionTypeID().
            RegisterActionType(ActionTypeID(), _ActionTypeName, false);
            RegisterActionAttribute(ActionTypeID(), _Attribute_KeyNumber, "Question Number for Result*", 1, true);
            RegisterActionAttribute(ActionTypeID(), _Attribute_KeyValue, "Value for Result*", 1, true);
        }

        public override WebControl CustomUI(ActionProperties properties)
        {
            // Takes the first input whose ElementTypeId matches. With question number 7 the
            // label's class becomes "hidden formKey_Q7", which lets page script find the value for
            // that question.
            var resultQuestion = properties.ActionInputs.Where(i => i.ElementTypeId == _Attribute_KeyNumber).FirstOrDefault().OutputValue;
            var resultValue = properties.ActionInputs.Where(i => i.ElementTypeId == _Attribute_KeyValue).FirstOrDefault().OutputValue;
            Label output = new Label();
            output.Visible = true;
            output.CssClass = "hidden formKey_Q" + resultQuestion;
            // The value is shown only after passing through Sanitize.
            output.Text = resultValue.Sanitize();
            return output;
        }

        public override ActionResult Run(ActionProperties properties)
        {
            // Starts as Failure and flips to Success only when both inputs have text; no other
            // work happens here.
            ActionResult result = new ActionResult { Result = ActionResultType.Failure };

            string question = properties.ActionInputs.Where(i => i.ElementTypeId == _Attribute_KeyNumber).FirstOrDefault().OutputValue;
            string value = properties.ActionInputs.Where(i => i.ElementTypeId == _Attribute_KeyValue).FirstOrDefault().OutputValue;

            // For example, question "7" with value "" stays Failure, while "7" with "done" gives
            // Success.
            if (!string.IsNullOrEmpty(question) && !string.IsNullOrEmpty(value))
            {
                result.Result = ActionResultType.Success;
            }

            return result;
        }

        public override bool SupportsRun()
        {
            return true;
        }

        public override bool SupportsUI()
        {
            return true;
        }
    }
    #endregion

    #region CQ
    public class OpenModal : CustomQuestionProvider
    {
        /// <summary>
        /// Manifest resource names that QuestionsHelper.GetIcon reads when the question type is
        /// registered.
        /// </summary>
        const string iconResourceName16 = "ModalForms.Resources.iconModal16.png";
        const string iconResourceName48 = "ModalForms.Resources.iconModal48.png";

        public override Guid CustomQuestionTypeID()
        {
            return new Guid("CB513AA5-F912-45CF-87D8-D2D4B5C1581A");
        }

        /// <summary>
        /// Keys for looking up the question's inputs and its single text output in
        /// CustomQuestionProperties.
        /// </summary>
        private System.Guid _Attributes_URL= new System.Guid("{B438C2B2-5805-4FDF-A492-DADDA05A082F}");
        private System.Guid _Attributes_Modal_Size = new System.Guid("C99481FB-6217-4EEA-AC61-0CEE19611B1B");
        private System.Guid _Attributes_Button_Text = new System.Guid("FB264EC3-1ECF-4039-9D38-08256DA8CBC9");
        private System.Guid _Attributes_Modal_Title = new System.Guid("B0660D4B-C2C2-4190-89A6-DE8FD30F13A2");
        private System.Guid _Outputs_Key = new System.Guid("A28B1DCB-8B3F-4CEB-B333-538D73806EE3");
    

    public OpenModal()
        {
            // Each icon is read through a new helper instance, and GetIcon returns null if the
            // read throws.
            RegisterCustomQuestionType(CustomQuestionTypeID(), "Open Model", new QuestionsHelper().GetIcon(iconResourceName16), new QuestionsHelper().GetIcon(iconResourceName48));
            RegisterCustomQuestionInput(_Attributes_URL, "URL to Open*", 1, true);
            RegisterCustomQuestionInput(_Attributes_Button_Text, "Button Text*", 1, true);
            RegisterCustomQuestionInput(_Attributes_Modal_Size , "Size sm|lg|xl", 1, false);
            RegisterCustomQuestionInput(_Attributes_Modal_Title, "Title", 1, false);
            RegisterCustomQuestionOutput(_Outputs_Key, "Returned Value", CustomQuestionOutputType.Text);
        }

        public override void UpdateAttributes(string controlPrefix, NameValueCollection form, CustomQuestionProperties props)
        {
            // The field name controlPrefix + "_key" must match the hidden input written in
            // WriteQuestionHtml, or the output receives no value.
            props.UpdateAttribute(_Outputs_Key, form[controlPrefix + "_key"]);
        }

        public override void WriteQuestionHtml(string controlPrefix, CustomQuestionProperties props, System.IO.StreamWriter writer)
        {
            // Output some custom HTML for our control.
            var contentPath = ConfigurationManager.AppSettings["CQ_ContentPath"];
            // Falls back to this root when the setting is absent or empty. bootbox.js is then
            // loaded from the root plus "/scripts/".
            if (string.IsNullOrEmpty(contentPath)) { contentPath = "/Infiniti/Produce"; }

            // Starts empty; only the dialog's close handler below gives it a value.
            writer.WriteLine("<input type=\"hidden\" id=\"" + controlPrefix + "_key\" name=\"" + controlPrefix + "_key\" />");
            // Element ids are built from controlPrefix so that several instances on one page do
            // not clash.
            writer.WriteLine("<button type=\"button\" name=\"" + controlPrefix + "_openModal\" style=\"text-align:center;\" id=\"" + controlPrefix + "_openModal\" class=\"btn btn-primary\">" + props.GetAttributeString(_Attributes_Button_Text).Sanitize() + "</button>");
            writer.Write("<script type=\"text/javascript\" src=\"" + contentPath + "/scripts/" + "bootbox.js\"></script>\n");
            writer.WriteLine("<script type=\"text/javascript\">");
            var modalSize = props.GetAttributeString(_Attributes_Modal_Size);
            writer.WriteLine("$('#" + controlPrefix + "_openModal').on('click', function () {");
            writer.WriteLine("var " + controlPrefix + "_html = '<span id=\"" + controlPrefix + "_modalLoad\"><h5>Loading...</h5><div class=progress><div class=\"progress-bar progress-bar-striped active\" style=\"width: 100%\"></div></div></span>'+");
            // The URL is HTML-attribute-encoded because it sits inside the src attribute. It is
            // then JavaScript-string-encoded because that markup sits inside a single-quoted
            // script string.
            writer.WriteLine("                         '<iframe id=\"" + controlPrefix + "_iframe\" class=\"embed-responsive-item\" frameborder=0 src=\"" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlAttributeEncode(props.GetAttributeString(_Attributes_URL))) + "\" style=\"width:100%;height:75vh;display:block;\"/>';");
            writer.WriteLine("var " + controlPrefix + "_message = $(" + controlPrefix + "_html)");
            // When the iframe finishes loading, the loading span fades out.
            writer.WriteLine("    .on('load', iframeReady);");
            writer.WriteLine("    function iframeReady() {");
            writer.WriteLine("         $('#" + controlPrefix + "_modalLoad').fadeOut();");
            writer.WriteLine("    }");
            writer.WriteLine("var dialog = bootbox.dialog({");
            // Building the dialog hidden lets its event handlers be attached before
            // dialog.modal("show") displays it.
            writer.WriteLine("   show: false,");
            // The title is HTML-encoded and then JavaScript-encoded, since it lands in a
            // double-quoted script string.
            writer.WriteLine("   title: \"" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(props.GetAttributeString(_Attributes_Modal_Title))) + "\",");
            writer.WriteLine("   message: " + controlPrefix + "_message,");
            writer.WriteLine("   onEscape: true,");
            // Only "sm" selects 'small'. "lg", "xl", an empty value and any other text all select
            // 'large'.
            switch (modalSize)
            {
                case "sm":
                    writer.WriteLine("size: 'small',");
                    break;
                case "lg":
                    writer.WriteLine("size: 'large',");
                    break;
                case "xl":
                    writer.WriteLine("size: 'large',");
                    break;
                default:
                    writer.WriteLine("size: 'large',");
                    break;
            }
            writer.WriteLine("   backdrop: true,");
            writer.WriteLine("   closeButton: true");
            writer.WriteLine("  });");
            writer.WriteLine(" dialog.on(\"shown.bs.modal\", function () {");
            writer.WriteLine(" });");
            // val() returns a string, so +1 appends the character 1. An empty field becomes "1",
            // then "11", so every close leaves a value that differs from the last one before
            // triggerRefresh runs.
            writer.WriteLine(" dialog.on(\"hidden.bs.modal\", function () {");
            writer.WriteLine("   var newKey = $('#" + controlPrefix + "_key').val() +1;");
            writer.WriteLine("   $('#" + controlPrefix + "_key').val(newKey);");
            writer.WriteLine("   triggerRefresh();");
            writer.WriteLine(" });");
            writer.WriteLine(" dialog.modal(\"show\");");
            writer.WriteLine("});");
            writer.WriteLine("</script>");

            }
    }
    #endregion

    class QuestionsHelper
    {
        /// <summary>
        /// Returns the resource bytes, or null if reading throws, in which case only the exception
        /// message is traced.
        /// </summary>
        public byte[] GetIcon(string resourceName)
        {
            byte[] iconBinary = null;

            System.IO.Stream resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            try
            {
                // The buffer is sized to the stream's full length and filled by a single Read
                // call.
                iconBinary = new byte[System.Convert.ToInt32(resource.Length)];
                resource.Read(iconBinary, 0, System.Convert.ToInt32(resource.Length));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
            finally
            {
                // The stream is closed in finally, so it is released whether or not the read
                // succeeded.
                resource.Close();
            }

            return iconBinary;
        }
    }
}
