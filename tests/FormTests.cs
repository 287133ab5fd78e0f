/*
 * Drives the member, content and dictionary wizard forms without a page. Small subclasses call the
 * protected life-cycle steps, and Descendants finds the child controls they build. PostBack
 * carries one form's view state and posted values into a fresh instance, as the next request
 * would, and Render captures the HTML. Each test keeps the page order: init, then the connection
 * box or Initialize, then pre-render, before asserting on Validate, GotoNextStep and
 * GetProviderOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMSImport.UmbracoDataProvider.Content;
using CMSImport.UmbracoDataProvider.Dictionary;
using CMSImport.UmbracoDataProvider.Members;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class FormTests
    {
        private interface IHostedForm
        {
            void RunInit();
            void RunPreRender();
        }

        /// <summary>
        /// Runs the steps of the page life cycle that the wizard's page runs on its forms.
        /// </summary>
        private class HostedMemberForm : UmbracoMemberDataProviderForm, IHostedForm
        {
            /// <summary>
            /// TrackViewState runs after OnInit, as on a page, so the values set later are recorded
            /// for SaveViewState.
            /// </summary>
            public void RunInit() { OnInit(EventArgs.Empty); TrackViewState(); }
            public void RunPreRender() { OnPreRender(EventArgs.Empty); }
        }

        private class HostedContentForm : UmbracoContentDataProviderForm, IHostedForm
        {
            public void RunInit() { OnInit(EventArgs.Empty); TrackViewState(); }
            public void RunPreRender() { OnPreRender(EventArgs.Empty); }
        }

        /// <summary>
        /// Only init is needed here, because the dictionary form is checked through Initialize and
        /// Validate and is never posted back or pre-rendered.
        /// </summary>
        private class HostedDictionaryForm : UmbracoDictionaryProviderForm
        {
            public void RunInit() { OnInit(EventArgs.Empty); }
        }

        /// <summary>
        /// Yields every control below the given one, each before its own children, and leaves out
        /// the starting control.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// The page's next request: a new form gets the form's view state, the list's items as their
        /// view state restores them, the posted connection string and choice, then pre-renders.
        /// </summary>
        private static DropDownList PostBack(Control form, IHostedForm next, string source, int choice)
        {
            // Init runs first, so the new form has built its child controls before its view state
            // is loaded into them.
            next.RunInit();
            // SaveViewState and LoadViewState are protected on Control, so they are reached by
            // reflection, and the state object goes straight from the old form to the new one.
            var state = typeof(Control).GetMethod("SaveViewState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            typeof(Control).GetMethod("LoadViewState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(next, new[] { state });
            Descendants((Control)next).OfType<TextBox>().First().Text = source;
            var list = Descendants((Control)next).OfType<DropDownList>().Single();
            // Items are copied as new ListItems with only text and value, so the old form's list
            // and its selection stay untouched.
            foreach (ListItem item in Descendants(form).OfType<DropDownList>().Single().Items)
                list.Items.Add(new ListItem(item.Text, item.Value));
            // Marks the posted choice by index, and pre-render then decides what the list finally
            // holds.
            list.Items[choice].Selected = true;
            next.RunPreRender();
            return list;
        }

        private static string Render(Control control)
        {
            var writer = new StringWriter();
            control.RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }

        /// <summary>
        /// Two member types, 1300 premium and 1301 basic, both linked to parent -2. The last
        /// PostBack below shows that the member form lists only the types with this link.
        /// </summary>
        private static readonly string[] MemberTypes =
        {
            "INSERT INTO umbracoNode (id, text) VALUES (1300, 'Premium member'), (1301, 'Basic member')",
            "INSERT INTO cmsContentType (nodeId, alias) VALUES (1300, 'premium'), (1301, 'basic')",
            "INSERT INTO cmsContentType2ContentType (parentContentTypeId, childContentTypeId) VALUES (-2, 1300), (-2, 1301)"
        };

        [Fact]
        public void DictionaryFormTakesAConnectionStringThatOpensTheSource()
        {
            var source = SourceDatabase.Create();
            var form = new HostedDictionaryForm();
            form.RunInit();
            var box = Descendants(form).OfType<TextBox>().Single();

            // A member provider is not a dictionary provider, so the form takes nothing from it:
            // the box stays empty and validation fails.
            form.Initialize(new UmbracoMemberDataProvider { DataSource = source });
            Assert.Equal(string.Empty, box.Text);
            Assert.False(form.Validate());

            form.Initialize(new UmbracoDictionaryProvider { DataSource = source });
            Assert.True(form.Validate());
            Assert.Equal(source, Assert.IsType<UmbracoDictionaryProvider>(form.GetProviderOptions()).DataSource);

            // The path names a database that does not exist, and validation must fail without
            // creating that file.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            box.Text = "Data Source=" + missing;
            Assert.False(form.Validate());
            Assert.False(File.Exists(missing));
        }

        [Fact]
        public void MemberFormListsTheMemberTypesOfAValidSource()
        {
            var source = SourceDatabase.Create(MemberTypes);
            var form = new HostedMemberForm();
            form.RunInit();
            form.Initialize(new UmbracoMemberDataProvider { DataSource = source, MemberTypeAlias = "basic" });
            form.RunPreRender();

            var html = Render(form);
            Assert.Contains("<option value=\"premium\">Premium member</option>", html);
            // The alias given to Initialize decides the selected option, and each option shows the
            // type name with the alias as its value.
            Assert.Contains("<option selected=\"selected\" value=\"basic\">Basic member</option>", html);
            Assert.True(form.Validate());
            Assert.True(form.GotoNextStep());
            var provider = Assert.IsType<UmbracoMemberDataProvider>(form.GetProviderOptions());
            Assert.Equal(source, provider.DataSource);
            Assert.Equal("basic", provider.MemberTypeAlias);

            // Index 1 is basic, so the posted choice survives the round trip.
            Assert.Equal("basic", PostBack(form, new HostedMemberForm(), source, 1).SelectedValue);
            // Same types, but only 1301 is linked to -2. Posting back with this source rebuilds
            // the list, which then holds basic alone, whatever index was posted.
            var other = SourceDatabase.Create(MemberTypes.Take(2).Concat(new[] { "INSERT INTO cmsContentType2ContentType (parentContentTypeId, childContentTypeId) VALUES (-2, 1301)" }).ToArray());
            Assert.Equal(new[] { "basic" }, PostBack(form, new HostedMemberForm(), other, 0).Items.Cast<ListItem>().Select(i => i.Value));
        }

        [Fact]
        public void ContentFormListsTheContentTypesOfANewImportAndKeepsTheChoice()
        {
            var source = SourceDatabase.Create(
                "INSERT INTO umbracoNode (id, text) VALUES (1100, 'Text page'), (1101, 'News')",
                "INSERT INTO cmsContentType (nodeId, alias) VALUES (1100, 'textPage'), (1101, 'news')");
            var form = new HostedContentForm();
            form.RunInit();
            // No Initialize call is made: the content form lists the types of whatever source the
            // box holds once pre-render runs.
            Descendants(form).OfType<TextBox>().First().Text = source;
            form.RunPreRender();

            var list = Descendants(form).OfType<DropDownList>().Single();
            Assert.Equal(2, list.Items.Count);
            Assert.Equal(1, PostBack(form, new HostedContentForm(), source, 1).SelectedIndex);
        }

        [Fact]
        public void MemberFormRefusesAnInvalidConnectionAndHidesTheList()
        {
            var form = new HostedMemberForm();
            form.RunInit();
            Descendants(form).OfType<TextBox>().Single().Text = "Data Source=/nonexistent/site.db";
            form.RunPreRender();

            Assert.False(form.Validate());
            Assert.Equal("dpConnectionNotValid", form.ValidationErrorMessage);
            Assert.False(form.GotoNextStep());
            // With an unusable source, no select element is rendered at all.
            Assert.DoesNotContain("<select", Render(form));
        }

        [Fact]
        public void MemberFormWithABlankAliasWaitsBeforeTheNextStep()
        {
            var form = new HostedMemberForm();
            form.RunInit();
            form.Initialize(new UmbracoMemberDataProvider { DataSource = SourceDatabase.Create(MemberTypes) });

            // Pre-render never runs, so the first step does not advance, yet the options already
            // report premium, the source's first member type.
            Assert.False(form.GotoNextStep());
            Assert.Equal("premium", ((UmbracoMemberDataProvider)form.GetProviderOptions()).MemberTypeAlias);
        }
    }
}
