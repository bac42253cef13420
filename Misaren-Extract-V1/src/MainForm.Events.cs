/*
 * Runs the main window's startup and turns user actions into awaited work. At startup a stored
 * licence is activated and the session loaded; without a licence the account page is shown and
 * plans are loaded. Navigation and buttons are refreshed either way. When MISAREN_PREVIEW_PATH is
 * set, startup also saves a PNG snapshot and a JSON summary of the form, then closes it. Each
 * handler passes one async operation to Guard, and the selection handlers do nothing while the
 * shared loading flag is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
    private sealed partial class Startup
    {
        public async Task StartLoading()
        {
            if (!string.IsNullOrEmpty(api.License))
            {
                // Activation is awaited first, so the session is loaded only after activation.
                await api.Activate(api.License);
                await form.LoadSession();
            }
            else
            {
                form.licenseState.Text = "Licence requise";
                // Index 1 is the page that MISAREN_PREVIEW_PAGE=account also selects below.
                form.pages.SelectedIndex = 1;
                await form.LoadPlans();
            }
            form.UpdateNavigation();
            form.SetButtons();
            string path = Environment.GetEnvironmentVariable("MISAREN_PREVIEW_PATH");
            if (!string.IsNullOrEmpty(path))
            {
                // Laisse le temps au formulaire de faire son premier layout visible.
                await Task.Delay(350);
                // The snapshot is refused if no country or no grid row has loaded, and the
                // exception carries the current status text.
                if (form.country.Items.Count == 0 || form.grid.RowCount == 0)
                    throw new Exception("Interface non chargée : " + form.status.Text);
                if (Environment.GetEnvironmentVariable("MISAREN_PREVIEW_PAGE") == "account") form.pages.SelectedIndex = 1;
                using (Bitmap bitmap = new Bitmap(form.Width, form.Height))
                {
                    form.DrawToBitmap(bitmap, new Rectangle(0, 0, form.Width, form.Height));
                    bitmap.Save(path, ImageFormat.Png);
                }
                // The summary is written beside the image, so shot.png gives shot.png.json.
                string diagnostics = path + ".json";
                File.WriteAllText(diagnostics, ClientApi.Json.Serialize(new Dictionary<string, object>{
                    {"selected_country", form.country.Text}, {"selected_source", form.profile.Text},
                    {"selected_file", form.jobs.Text}, {"countries", form.country.Items.Count},
                    {"sources", form.profile.Items.Count}, {"criteria_panels", form.criteria.Controls.Count},
                    {"displayed_rows", form.grid.RowCount}, {"csv_enabled", form.csv.Enabled}, {"xlsx_enabled", form.xlsx.Enabled}, {"single_main_window", true}
                }));
                form.Close();
            }
        }

        public async void Launch()
        {
            await form.Guard(StartLoading);
        }
    }

    /// <summary>
    /// Binds a step number to the form so that LoadStep(step, false) can be passed where a
    /// parameterless Task-returning method is expected.
    /// </summary>
    private sealed class StepLoader
    {
        public int step;
        public MainForm form;
        public Task Load()
        {
            return form.LoadStep(step, false);
        }
    }

    private async void CountryChanged()
    {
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
        // Picking the job that is already selected returns early, so its dataset, view, filters
        // and sort are kept.
        if (item == null || ClientApi.Str(item.Data, "id") == selectedJob) return;
        selectedJob = ClientApi.Str(item.Data, "id");
        dataset = "";
        view = "";
        // -1 clears the stored row count along with the other per-job state before the refresh.
        sheetRows = -1;
        sheetFilters.Clear();
        sort.Clear();
        await Guard(RefreshJobs);
    }

    private async void StartClicked()
    {
        await Guard(Start);
    }

    private async void PauseClicked()
    {
        await Guard(PauseJob);
    }

    private async void ResumeClicked()
    {
        await Guard(ResumeJob);
    }

    private async void StopClicked()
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
        // Pages move by 100 rows. From offset 50, going back gives Math.Max(0, -50) = 0, so the
        // offset stays at zero or above.
        offset = Math.Max(0, offset - 100);
        await Guard(RefreshGrid);
    }

    private async void NextLot()
    {
        offset += 100;
        await Guard(RefreshGrid);
    }

    private async void CsvClicked()
    {
        await Guard(DownloadCsv);
    }
}
