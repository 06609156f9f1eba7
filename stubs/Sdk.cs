// Stand-in for the forms host's SDK (namespaces Intelledox.*), which no registry serves. It holds the
// members that src/Modal.cs calls, and keeps what a plug-in registers and stores so a host can read it back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Intelledox.CustomQuestion;
using Intelledox.Model;
using Intelledox.QAWizard;
using Intelledox.QAWizard.Design;

namespace Intelledox.QAWizard.Design
{
    /// <summary>
    /// One thing a plug-in registered: an action type or attribute, a question type, input or output.
    /// </summary>
    public class Registration
    {
        public Guid TypeId { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        /// <summary>The flag given with it; for an attribute or input, whether it is required.</summary>
        public bool Flag { get; set; }
        public CustomQuestionOutputType OutputType { get; set; }
    }
}

namespace Intelledox.Model
{
    public class ActionInput
    {
        public Guid ElementTypeId { get; set; }
        public string OutputValue { get; set; }
    }
}

namespace Intelledox.Common
{
    public static class StringExtensions
    {
        /// <summary>Makes the text safe to stand in HTML.</summary>
        public static string Sanitize(this string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }
}

namespace Intelledox.QAWizard
{
    /// <summary>The values of one question: the designer's inputs and the outputs the plug-in stores.</summary>
    public class CustomQuestionProperties
    {
        private readonly Dictionary<Guid, string> _values = new Dictionary<Guid, string>();

        public string GetAttributeString(Guid id)
        {
            string value;
            return _values.TryGetValue(id, out value) ? value : string.Empty;
        }

        public void UpdateAttribute(Guid id, string value)
        {
            _values[id] = value;
        }
    }
}

namespace Intelledox.Action
{
    public enum ActionResultType { Failure, Success }

    public class ActionResult
    {
        public ActionResultType Result { get; set; }
    }

    public class ActionProperties
    {
        public List<ActionInput> ActionInputs { get; } = new List<ActionInput>();
    }

    public abstract class ActionProvider
    {
        public Registration ActionType { get; private set; }
        public List<Registration> ActionAttributes { get; } = new List<Registration>();

        public abstract Guid ActionTypeID();
        public abstract WebControl CustomUI(ActionProperties properties);
        public abstract ActionResult Run(ActionProperties properties);
        public abstract bool SupportsRun();
        public abstract bool SupportsUI();

        protected void RegisterActionType(Guid id, string name, bool flag)
        {
            ActionType = new Registration { Id = id, Name = name, Flag = flag };
        }

        protected void RegisterActionAttribute(Guid typeId, Guid id, string name, int number, bool required)
        {
            ActionAttributes.Add(new Registration { TypeId = typeId, Id = id, Name = name, Number = number, Flag = required });
        }
    }
}

namespace Intelledox.CustomQuestion
{
    public enum CustomQuestionOutputType { Text }

    public abstract class CustomQuestionProvider
    {
        public Registration QuestionType { get; private set; }
        public byte[] Icon16 { get; private set; }
        public byte[] Icon48 { get; private set; }
        public List<Registration> Inputs { get; } = new List<Registration>();
        public List<Registration> Outputs { get; } = new List<Registration>();

        public abstract Guid CustomQuestionTypeID();
        public abstract void UpdateAttributes(string controlPrefix, NameValueCollection form, CustomQuestionProperties props);
        public abstract void WriteQuestionHtml(string controlPrefix, CustomQuestionProperties props, StreamWriter writer);

        protected void RegisterCustomQuestionType(Guid id, string name, byte[] icon16, byte[] icon48)
        {
            QuestionType = new Registration { Id = id, Name = name };
            Icon16 = icon16;
            Icon48 = icon48;
        }

        protected void RegisterCustomQuestionInput(Guid id, string name, int number, bool required)
        {
            Inputs.Add(new Registration { Id = id, Name = name, Number = number, Flag = required });
        }

        protected void RegisterCustomQuestionOutput(Guid id, string name, CustomQuestionOutputType type)
        {
            Outputs.Add(new Registration { Id = id, Name = name, OutputType = type });
        }
    }
}
