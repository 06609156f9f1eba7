/*
 * Exercises the two ModalForms providers through the same calls a host makes. CloseModalTests
 * builds action properties from the action's first two registered attributes, question then value,
 * and checks both Run's result and the markup CustomUI renders. OpenModalTests checks the
 * registered icons, then fills the question's first four inputs and inspects the HTML it writes
 * and the value UpdateAttributes stores. xUnit creates a new class instance for each test, so
 * every test gets a freshly constructed provider.
 */
using System.Collections.Specialized;
using System.IO;
using System.Web.UI;
using Intelledox.Action;
using Intelledox.Model;
using Intelledox.QAWizard;
using ModalForms;
using Xunit;

public class CloseModalTests
{
    private readonly CloseModal _action = new CloseModal();

    private ActionProperties Inputs(string question, string value)
    {
        var properties = new ActionProperties();
        // Values are paired with attributes by registration order: the first attribute takes the
        // question number and the second takes the value to return.
        properties.ActionInputs.Add(new ActionInput { ElementTypeId = _action.ActionAttributes[0].Id, OutputValue = question });
        properties.ActionInputs.Add(new ActionInput { ElementTypeId = _action.ActionAttributes[1].Id, OutputValue = value });
        return properties;
    }

    [Fact]
    public void RunSucceedsOnlyWithQuestionAndValue()
    {
        Assert.Equal(ActionResultType.Success, _action.Run(Inputs("3", "yes")).Result);
        // An empty value makes Run fail even though a question number is given.
        Assert.Equal(ActionResultType.Failure, _action.Run(Inputs("3", "")).Result);
    }

    [Fact]
    public void CustomUIRendersHiddenLabelForTheQuestion()
    {
        var html = new StringWriter();
        _action.CustomUI(Inputs("3", "yes")).RenderControl(new HtmlTextWriter(html));
        // The class name joins formKey_Q with the question number, so question 3 gives formKey_Q3.
        Assert.Equal("<span class=\"hidden formKey_Q3\">yes</span>", html.ToString());
        // A new writer keeps the second rendering from being appended to the first.
        html = new StringWriter();
        _action.CustomUI(Inputs("3", "<b>yes</b>")).RenderControl(new HtmlTextWriter(html));
        // The value is HTML-encoded, so markup in it appears as text instead of becoming elements.
        Assert.Equal("<span class=\"hidden formKey_Q3\">&lt;b&gt;yes&lt;/b&gt;</span>", html.ToString());
    }
}

public class OpenModalTests
{
    private readonly OpenModal _question = new OpenModal();

    [Fact]
    public void RegistersBothIconsFromTheEmbeddedResources()
    {
        foreach (var icon in new[] { _question.Icon16, _question.Icon48 })
        {
            // Each icon must start with the first four bytes of the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { icon[0], icon[1], icon[2], icon[3] });
        }
        var resource = typeof(OpenModal).Assembly.GetManifestResourceStream("ModalForms.Resources.iconModal16.png");
        // A matching length shows that the whole embedded file was read, not just its first bytes.
        Assert.Equal(resource.Length, _question.Icon16.Length);
    }

    private string Html(string size)
    {
        var props = new CustomQuestionProperties();
        // Values go to the inputs in registration order: URL, button text, size, title; their
        // quotes, ampersand and angle brackets test the encoding.
        string[] values = { "/form?a='2'&b=\"3\"", "Go <now>", size, "A \"title\"" };
        for (int i = 0; i < values.Length; i++)
        {
            props.UpdateAttribute(_question.Inputs[i].Id, values[i]);
        }
        var output = new MemoryStream();
        var writer = new StreamWriter(output);
        _question.WriteQuestionHtml("q1", props, writer);
        // The writer must be flushed before the stream is read, or buffered text would be missing
        // from the result.
        writer.Flush();
        return System.Text.Encoding.UTF8.GetString(output.ToArray());
    }

    [Fact]
    public void WritesKeyFieldButtonScriptAndDialog()
    {
        var html = Html("sm");
        // The hidden field's id and name are the prefix plus _key, the same name UpdateAttributes
        // reads from the post.
        Assert.Contains("<input type=\"hidden\" id=\"q1_key\" name=\"q1_key\" />", html);
        Assert.Contains("class=\"btn btn-primary\">Go &lt;now&gt;</button>", html);
        Assert.Contains("src=\"/Infiniti/Produce/scripts/bootbox.js\"", html);
        Assert.Contains("class=\"progress-bar progress-bar-striped active\" style=\"width: 100%\"", html);
        // The URL and the title are encoded: no quote of theirs ends the string or the attribute.
        Assert.Contains("frameborder=0 src=\"/form?a=", html);
        Assert.Contains("title: \"A ", html);
        Assert.DoesNotContain("'2'", html);
        Assert.DoesNotContain("\"3\"", html);
        Assert.DoesNotContain("\"title\"", html);
        Assert.Contains("size: 'small',", html);
        // Size sm maps to small, while xl maps to large.
        Assert.Contains("size: 'large',", Html("xl"));
    }

    [Fact]
    public void UpdateAttributesStoresThePostedKeyAsReturnedValue()
    {
        var props = new CustomQuestionProperties();
        _question.UpdateAttributes("q1", new NameValueCollection { { "q1_key", "11" } }, props);
        // The posted key is stored unchanged in the first output.
        Assert.Equal("11", props.GetAttributeString(_question.Outputs[0].Id));
    }
}
