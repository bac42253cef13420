using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
    private sealed partial class z
    {
        public async Task StartLoading()
        {
            // A stored licence is activated first; without one the account page opens on the plans
            // list.
            if (!string.IsNullOrEmpty(api.License))
            {
                await api.Activate(api.License);
                await jb.LoadSession();
            }
            else
            {
                jb.licenseState.Text = "Licence requise";
                jb.pages.SelectedIndex = 1;
                await jb.LoadPlans();
            }
            jb.UpdateNavigation();
            jb.SetButtons();
            string path = Environment.GetEnvironmentVariable("MISAREN_PREVIEW_PATH");
            if (!string.IsNullOrEmpty(path))
            {
                // Laisse le temps au formulaire de faire son premier layout visible.
                await Task.Delay(350);
                // Capture runs only once countries and grid rows are present; otherwise it throws
                // with the current status text, so an empty screen never produces a screenshot.
                if (jb.country.Items.Count == 0 || jb.grid.RowCount == 0)
                    throw new Exception("Interface non chargée : " + jb.status.Text);
                if (Environment.GetEnvironmentVariable("MISAREN_PREVIEW_PAGE") == "account") jb.pages.SelectedIndex = 1;
                using (Bitmap bitmap = new Bitmap(jb.Width, jb.Height))
                {
                    jb.DrawToBitmap(bitmap, new Rectangle(0, 0, jb.Width, jb.Height));
                    bitmap.Save(path, ImageFormat.Png);
                }
                // The summary sits beside the image with ".json" appended, so "shot.png" gives
                // "shot.png.json".
                string diagnostics = path + ".json";
                JavaScriptSerializer serializer = ClientApi.Json;
                File.WriteAllText(diagnostics, serializer.Serialize(new Dictionary<string, object>{
                    {"selected_country", jb.country.Text}, {"selected_source", jb.profile.Text},
                    {"selected_file", jb.jobs.Text}, {"countries", jb.country.Items.Count},
                    {"sources", jb.profile.Items.Count}, {"criteria_panels", jb.criteria.Controls.Count},
                    {"displayed_rows", jb.grid.RowCount}, {"csv_enabled", jb.csv.Enabled}, {"xlsx_enabled", jb.xlsx.Enabled}, {"single_main_window", true}
                }));
                // In preview mode the form closes once both files are written.
                jb.Close();
            }
        }

        /// <summary>
        /// This is async void, so errors are left to Guard; it is the only thing awaited here.
        /// </summary>
        public async void Launch()
        {
            await jb.Guard(StartLoading);
        }
    }

    /// <summary>
    /// Holds a step number so loading that step can be passed as a parameterless Task method.
    /// </summary>
    private sealed class StepLoader
    {
        public int step;
        public MainForm form;
        public StepLoader() { }
        public Task Load()
        {
            return form.LoadStep(step, false);
        }
    }

    private async void CountryChanged()
    {
        // Selection events fired while loading is set are ignored.
        if (loading) return;
        await Guard(SetAudience);
    }

    private async void ProfileChanged()
    {
        if (loading) return;
        await Guard(SetProfiles);
    }

    private async void SchemaChanged()
    {
        if (loading) return;
        await Guard(LoadSchema);
    }

    private async void JobChanged()
    {
        if (loading) return;
        Choice item = jobs.SelectedItem as Choice;
        // Re-selecting the same job does nothing, so sheet state is kept.
        if (item == null || ClientApi.Str(item.Data, "id") == selectedJob) return;
        selectedJob = ClientApi.Str(item.Data, "id");
        // A new job clears dataset, view, sheet row count, filters and sort before reloading.
        dataset = "";
        view = "";
        sheetRows = -1;
        sheetFilters.Clear();
        sort.Clear();
        await Guard(RefreshJobs);
    }

    private async void StartClicked()
    {
        await Guard(Start);
    }

    private async void OpenSheet()
    {
        await Guard(PauseJob);
    }

    private async void OpenAnalysis()
    {
        await Guard(ResumeJob);
    }

    private async void OpenFilters()
    {
        await Guard(CancelJob);
    }

    private async void Reset()
    {
        sheetFilters.Clear();
        sort.Clear();
        await Guard(ResetGrid);
    }

    private async void PreviousLot()
    {
        // Steps back one lot of 100 and stops at zero, so an offset of 50 becomes 0.
        offset = Math.Max(0, offset - 100);
        await Guard(RefreshGrid);
    }

    private async void NextLot()
    {
        offset += 100;
        await Guard(RefreshGridAgain);
    }

    private async void Apply()
    {
        await Guard(DownloadCsv);
    }
}
