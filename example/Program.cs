// The example host: it does the forms host's part for the ModalForms plug-in. It loads the plug-in,
// creates its action and question, and calls them as a form would.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Intelledox.Action;
using Intelledox.CustomQuestion;
using Intelledox.Model;
using Intelledox.QAWizard;
using Intelledox.QAWizard.Design;

/// <summary>
/// Drives the ModalForms plug-in from the command line and prints what each step yields. Main loads
/// the assembly, creates each concrete action and question provider in it, and prints what each one
/// registered. It then passes the leading arguments to the question as designer inputs, writes the
/// question's HTML to standard output and posts a value for its key field. Finally it passes the
/// trailing arguments to the action, calls Run and renders CustomUI. Arguments are consumed by
/// position, so their order must follow the order in which the plug-in registered its inputs and
/// attributes.
/// </summary>
static class Program
{
    static void Print(string kind, Registration r)
    {
        // Prints one registration as its kind, Id and quoted Name, and appends a required marker
        // only when Flag is set.
        Console.WriteLine("  " + kind + " " + r.Id + " \"" + r.Name + "\"" + (r.Flag ? " (required)" : ""));
    }

    static int Main(string[] args)
    {
        // The code below reads args by fixed positions, up to args[6], so fewer than seven
        // arguments stop here with exit code 1.
        if (args.Length < 7)
        {
            Console.Error.WriteLine("usage: ModalExample.exe URL BUTTON-TEXT SIZE TITLE RETURNED-KEY QUESTION-NUMBER VALUE");
            return 1;
        }

        // 1. Load the plug-in and create each provider it holds.
        var providers = new List<object>();
        foreach (var type in Assembly.Load("ModalForms").GetTypes())
        {
            if (!type.IsAbstract && (typeof(ActionProvider).IsAssignableFrom(type) || typeof(CustomQuestionProvider).IsAssignableFrom(type)))
            {
                // Passing true lets Activator use a non-public parameterless constructor as well
                // as a public one.
                providers.Add(Activator.CreateInstance(type, true));
            }
        }
        foreach (var provider in providers)
        {
            var action = provider as ActionProvider;
            var question = provider as CustomQuestionProvider;
            if (action != null)
            {
                Console.WriteLine("Action " + action.ActionType.Id + " \"" + action.ActionType.Name + "\"");
                action.ActionAttributes.ForEach(a => Print("attribute", a));
            }
            else
            {
                // Only the two provider kinds pass the filter above, so anything that is not an
                // action here is a question.
                Console.WriteLine("Question " + question.QuestionType.Id + " \"" + question.QuestionType.Name + "\", icons of "
                    + question.Icon16.Length + " and " + question.Icon48.Length + " bytes");
                question.Inputs.ForEach(i => Print("input", i));
                question.Outputs.ForEach(o => Print("output (" + o.OutputType + ")", o));
            }
        }

        // 2. The question: the designer's inputs, its HTML, then a post back of its key field.
        foreach (var question in providers.OfType<CustomQuestionProvider>())
        {
            var props = new CustomQuestionProperties();
            for (int i = 0; i < question.Inputs.Count; i++)
            {
                // Inputs take arguments in registration order: the first input gets args[0], the
                // second args[1], and so on.
                props.UpdateAttribute(question.Inputs[i].Id, args[i]);
            }
            var writer = new StreamWriter(Console.OpenStandardOutput());
            question.WriteQuestionHtml("q1", props, writer);
            // The writer is flushed so that its buffered HTML reaches the console before the
            // Console.WriteLine output that follows.
            writer.Flush();
            // RETURNED-KEY is posted under the prefix plus _key, the name of the hidden field the
            // written HTML carries, so UpdateAttributes can store it as an output.
            question.UpdateAttributes("q1", new NameValueCollection { { "q1_key", args[4] } }, props);
            // GetAttributeString gives an empty string for any output the plug-in did not store.
            question.Outputs.ForEach(o => Console.WriteLine(o.Name + ": " + props.GetAttributeString(o.Id)));
        }

        // 3. The action: its inputs, its result and its control.
        foreach (var action in providers.OfType<ActionProvider>())
        {
            var properties = new ActionProperties();
            for (int i = 0; i < action.ActionAttributes.Count; i++)
            {
                // The first attribute gets args[5] (QUESTION-NUMBER) and the second gets args[6]
                // (VALUE).
                properties.ActionInputs.Add(new ActionInput { ElementTypeId = action.ActionAttributes[i].Id, OutputValue = args[5 + i] });
            }
            if (action.SupportsRun())
            {
                // Prints Success or Failure; for question 3 with value yes, the tests expect
                // Success.
                Console.WriteLine("Run: " + action.Run(properties).Result);
            }
            if (action.SupportsUI())
            {
                var html = new StringWriter();
                // For question 3 with value yes, this renders a hidden span with class formKey_Q3
                // that holds yes.
                action.CustomUI(properties).RenderControl(new HtmlTextWriter(html));
                Console.WriteLine("CustomUI: " + html);
            }
        }
        return 0;
    }
}
