/*
 * Checks the forms library's label, pivot and MessageBox on the one shared FormsGame. Controls are
 * built and read on the game thread inside Invoke, while RunUntil drives frames from the test
 * thread. RunUntil runs each frame inside Invoke, so any exception a control throws while updating
 * or drawing is rethrown here and fails the test. The constructor closes any form a previous test
 * left open, so every test starts with no active form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ElviRix.Controls;
using ElviRix.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ElviRix.Tests
{
    [Collection("Forms")]
    public class ControlsTests
    {
        readonly FormsGame m_Game;

        public ControlsTests(FormsGame game)
        {
            m_Game = game;
            m_Game.CloseForms();
        }

        /// <summary>
        /// A form with nothing of its own, used only to host the control under test.
        /// </summary>
        class PlainForm : NorroNexForm
        {
            public PlainForm(NorroNexFormManager manager) : base(manager) { }
        }

        [Fact]
        public void A_multiline_label_breaks_its_rows_at_its_width_and_at_line_breaks()
        {
            m_Game.Invoke(() =>
            {
                NorroNexForm form = new PlainForm(m_Game.Manager);
                NorroNexLabel label = new NorroNexLabel(form) { Multiline = true, Text = "abc def ghi\r\nxyz" };
                SpriteFont font = m_Game.Manager.ElviRixFont.Font;
                // The width is one pixel more than "abc def", so "abc def ghi" cannot fit on one
                // row and breaks before the space, which the second row keeps as " ghi"; the \r\n
                // then forces the third row, "xyz".
                label.Rectangle = new Rectangle(0, 0, (int)font.MeasureString("abc def").X + 1, 400);
                form.AddControl(label);
                form.Show();
                label.Update(new GameTime());

                // The rows are private and only filled by the Update above, so they are read by
                // reflection.
                object rows = typeof(NorroNexLabel).GetField("m_MultiText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(label);
                Assert.Equal(new List<string> { "abc def", " ghi", "xyz" }, rows);
                form.Close();
            });
            // This runs outside the Invoke because RunUntil queues its own work on the single game
            // thread, and queueing from an action already on that thread would wait on itself
            // forever.
            m_Game.RunUntil(() => m_Game.Manager.ActiveForm == null);
        }

        [Fact]
        public void A_pivot_draws_its_bar_under_each_of_ten_pages()
        {
            NorroNexForm form = null;
            NorroNexPivot pivot = null;
            m_Game.Invoke(() =>
            {
                form = new PlainForm(m_Game.Manager);
                pivot = new NorroNexPivot(form) { Rectangle = new Rectangle(0, 0, 800, 70) };
                for (int i = 0; i < 10; i++)
                {
                    pivot.AddPage("Page " + i);
                }
                form.AddControl(pivot);
                form.Show();
            });
            m_Game.RunUntil(() => m_Game.Manager.ActiveForm == form);
            // Focusing the tenth page makes the following frames draw the bar under it, where a
            // drawing failure would surface.
            m_Game.Invoke(() => pivot.FoucsIndex = 9);
            m_Game.RunUntil(() => pivot.FoucsItem.Name == "Page 9");
            m_Game.Invoke(() => form.Close());
            m_Game.RunUntil(() => m_Game.Manager.ActiveForm == null);
        }

        [Fact]
        public void MessageBox_hands_back_the_button_chosen_in_the_Guide_and_nothing_when_dismissed()
        {
            // Console.In is restored in the finally because the shared game relies on an empty
            // reader to back out of dialogs nobody answers.
            TextReader input = Console.In;
            try
            {
                DialogResult answer = DialogResult.None;
                // The console answer is a button's index from zero, so 1 picks No of Yes, No,
                // Cancel.
                Console.SetIn(new StringReader("1\n"));
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    MessageBox.Show("Save the game?", "Fish", MessageBoxButtons.YesNoCancel, r => { answer = r; done.Set(); });
                    Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                }
                Assert.Equal(DialogResult.No, answer);

                answer = DialogResult.None;
                Console.SetIn(new StringReader(""));
                // This callback signals nothing, so the test waits on the Guide closing instead.
                MessageBox.Show("Quit?", "Fish", MessageBoxButtons.OKCancel, r => answer = r);
                Assert.True(SpinWait.SpinUntil(() => !Guide.IsVisible, TimeSpan.FromSeconds(10)));
                // The Guide closes before it hands on its answer: give a wrong answer time to come.
                Thread.Sleep(200);
                Assert.Equal(DialogResult.None, answer);
            }
            finally
            {
                Console.SetIn(input);
            }
        }
    }
}
