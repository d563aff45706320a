// Stand-in for the native core library ZenderiaCoreJNI: callback registration, the notifications the
// app receives (printed), catalog items, materials and localized strings from the data folder, and
// the typed command line (standin_command) with which it plays the native app.
#include "Core.h"
#include <cstdarg>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <dlfcn.h>
#include <climits>
#include <nlohmann/json.hpp>

// ---- callbacks, in the order of the init functions' parameters --------------------------------
static Cb interfaceCbs[] = {
    {"set_item", "V_Sv3BBI"}, {"set_plan_object", "V_IB"}, {"set_configuration", "V_S"}, {"set_view", "V_I"},
    {"clear_content", "V"}, {"application_did_receive_memory_warning_wrapper", "V"},
    {"revoke_memory_warning_wrapper", "V"}, {"on_material_loaded_error", "V_S"}, {"on_textures_loaded_error", "V_S"},
    {"set_plan_xml", "V_SIB"}, {"isolate_object", "V_PB"}, {"quit_isolation", "V"}, {"get_is_isolation_mode", "B"},
    {"select_object", "V_I"}, {"clear_selection", "V"}, {"clear_frame_static", "V"},
    {"set_camera_mode_first_person", "V"}, {"set_camera_mode_orbit", "V"}, {"set_camera_mode_ortho", "V"},
    {"fit_to_screen", "V"}, {"get_zoom_level", "F"}, {"set_zoom_level", "V_F"}, {"select_text_element", "V_P"},
    {"request_measure_tool_active", "V_B"}, {"augmented_show_all_plan_objects", "V"},
    {"augmented_show_active_plan_object_only", "V"}, {"augmented_reset_transformation", "V"},
    {"augmented_start_tracking", "V"}, {"augmented_stop_tracking", "V"}, {"set_viewport", "V_FFFF"},
    {"reset_viewport", "V"}, {"get_world_position_3d", "v3_v2"}, {"create_plan_top_view", "V_II"},
    {"create_plan_top_print_view", "V_I"}, {"create_component_top_view", "Bd_II"},
    {"create_component_perspective_view", "Bd_II"}, {"create_component_views", "V_IIIB"},
    {"drag_start", "V_v2I"}, {"drag_update", "V_v2I"}, {"drag_end", "V_v2I"},
    {"on_catalog_item_loaded", "V_SS"}, {"on_textures_loaded", "V_SS"}, {"on_material_loaded", "V_SS"}};
static Cb plannerCbs[] = {
    {"native_log", "V_SI"}, {"plan_element_added", "V_PI"}, {"plan_element_changed", "V_P"},
    {"plan_element_3d_mesh_changed", "V_P"}, {"plan_object_configuration_loaded", "V_PB"},
    {"plan_element_removed", "V_P"}, {"started_drawing", "V"}, {"stopped_drawing", "V"},
    {"plan_bounds_changed", "V_Pv3v3"}, {"plan_cleared", "V_P"}, {"update_mesh_2d", "V_PAA", "ff i"},
    {"set_planner_settings_unit", "V_I"}, {"set_show_measurements", "V_B"}, {"set_show_room_area", "V_B"}};
static Cb configuratorCbs[] = {
    {"plan_object_updated", "V_I"}, {"plan_object_configuration_updated", "V_I"}, {"component_meta_updated", "V_I"},
    {"component_configuration_updated", "V_I"}, {"delete_component", "V_I"}, {"delete_all_components", "V"},
    {"configuration_loaded", "V_II"}, {"configuration_loading_error_by_object_id", "V_I"},
    {"create_root_component", "V_Iv3v3I"}, {"create_component", "V_Iv3v3I"},
    {"on_plan_object_construction_done", "V_I"}, {"preview_construction_done", "V_II"}, {"add_dock_preview", "V_II"},
    {"begin_construction", "V_I"}, {"end_construction", "V_I"}, {"update_plan_object_position", "V_Iv3"},
    {"update_plan_object_rotation", "V_Iv3"}, {"update_plan_object_transform", "V_Iv3v3"},
    {"update_plan_component_position", "V_Iv3"}, {"update_plan_component_rotation", "V_Iv3"},
    {"update_plan_component_transform", "V_Iv3v3"}, {"dock_component", "V_IIv3v3"},
    {"get_component_dimensions", "v3_I"}, {"get_object_dimensions", "v3_I"}, {"select_component", "V_I"},
    {"frame_static_component", "V_I"}, {"activate_dock_hints", "V_I"}, {"deactivate_dock_hints", "V"},
    {"set_preview_point_associations", "V_IA", "iiiiffffff"},
    {"set_preview_line_associations", "V_IA", "iiiiffffffffffffffffff"},
    {"add_baked_mesh", "V_ISAAAA", "fff i ff fff"}, {"activate_dock_hints_intern", "V_I"}};

template<size_t N> static Cb* find(Cb (&set)[N], const char* name)
{
    for (Cb& c : set) if (!strcmp(c.name, name)) return &c;
    return nullptr;
}

static Cb* findCb(const char* name)
{
    Cb* c = find(interfaceCbs, name);
    if (!c) c = find(plannerCbs, name);
    return c ? c : find(configuratorCbs, name);
}

Cb& cb(const char* name)
{
    Cb* c = findCb(name);
    if (!c) { fprintf(stderr, "ZenderiaCoreJNI: no callback %s\n", name); abort(); }
    return *c;
}

// The managed side passes the hash and then one function pointer per callback, in table order.
template<size_t N> static void store(Cb (&set)[N], va_list ap)
{
    for (Cb& c : set) c.fn = va_arg(ap, void*);
}

EXPORT void initUnityInterfaceCallbacks(int32_t hash, ...)
{
    va_list ap;
    va_start(ap, hash);
    store(interfaceCbs, ap);
    va_end(ap);
    note("initUnityInterfaceCallbacks", hash);
}

EXPORT void initUnityPlannerInterfaceCallbacks(int32_t hash, ...)
{
    va_list ap;
    va_start(ap, hash);
    store(plannerCbs, ap);
    va_end(ap);
    note("initUnityPlannerInterfaceCallbacks", hash);
}

EXPORT void initUnityConfiguratorInterfaceCallbacks(int32_t hash, ...)
{
    va_list ap;
    va_start(ap, hash);
    store(configuratorCbs, ap);
    va_end(ap);
    note("initUnityConfiguratorInterfaceCallbacks", hash);
}

EXPORT void uninitUnityPlannerInterfaceCallbacks()
{
    for (Cb& c : plannerCbs) c.fn = nullptr;
    note("uninitUnityPlannerInterfaceCallbacks");
}

EXPORT void uninitUnityConfiguratorInterfaceCallbacks()
{
    for (Cb& c : configuratorCbs) c.fn = nullptr;
    note("uninitUnityConfiguratorInterfaceCallbacks");
}

// ---- output ------------------------------------------------------------------------------------
static std::string logText;

void out(const std::string& line, const std::string& shown)
{
    fputs((shown.empty() ? line : shown).c_str(), stdout);
    fputc('\n', stdout);
    fflush(stdout);
    logText += line + "\n";
}

EXPORT char* standin_take_output()
{
    if (!logText.empty()) logText.pop_back();
    char* r = dup(logText);
    logText.clear();
    return r;
}

std::string fmt(int v) { return std::to_string(v); }
std::string fmt(unsigned v) { return std::to_string(v); }
std::string fmt(bool v) { return v ? "true" : "false"; }
std::string fmt(float v)
{
    char b[32];
    snprintf(b, sizeof b, "%g", v);
    return b;
}
std::string fmt(const char* v)
{
    if (!v) return "null";
    std::string s = "\"";
    for (; *v; v++)
    {
        if (*v == '"' || *v == '\\') s += '\\';
        if (*v == '\n') s += "\\n";
        else if (*v != '\r') s += *v;
    }
    return s + "\"";
}
std::string fmt(V2 v) { return "(" + fmt(v.x) + ", " + fmt(v.y) + ")"; }
std::string fmt(V3 v) { return "(" + fmt(v.x) + ", " + fmt(v.y) + ", " + fmt(v.z) + ")"; }

char* dup(const std::string& s) { return strdup(s.c_str()); }

// ---- data folder -------------------------------------------------------------------------------
std::string dataDir()
{
    static std::string dir;
    if (dir.empty())
    {
        const char* env = getenv("CORE_DATA_DIR");
        if (env && *env) dir = env;
        else
        {
            Dl_info info;
            dladdr((void*)&dataDir, &info);
            dir = info.dli_fname;
            dir = dir.substr(0, dir.rfind('/') + 1) + "ZenderiaCoreJNI-data";
        }
        char real[PATH_MAX];
        if (realpath(dir.c_str(), real)) dir = real;
    }
    return dir;
}

bool readFile(const std::string& path, std::string& text)
{
    FILE* f = fopen(path.c_str(), "rb");
    if (!f) return false;
    text.clear();
    char b[4096];
    for (size_t n; (n = fread(b, 1, sizeof b, f)) > 0;) text.append(b, n);
    fclose(f);
    return true;
}

bool readData(const std::string& rel, std::string& text)
{
    if (!readFile(dataDir() + "/" + rel, text)) return false;
    while (!text.empty() && isspace((unsigned char)text.back())) text.pop_back();
    for (size_t p; (p = text.find("{DATA}")) != std::string::npos;) text.replace(p, 6, dataDir());
    return true;
}

// ---- notifications to the app ------------------------------------------------------------------
EXPORT void onUnityZenderiaMainLoaded(const char* assetRevision) { note("onUnityZenderiaMainLoaded", assetRevision); }
EXPORT void onUnityZenderiaPlanLoaded()
{
    note("onUnityZenderiaPlanLoaded");
    confContentLoaded();
}
EXPORT void onUnityCleared() { note("onUnityCleared"); }
// A base64 image: the log keeps it whole, stdout shows its start and length.
static void noteImage(const char* name, const char* image, const std::string& rest = "")
{
    std::string s = image ? image : "";
    out(name + ("(" + fmt(image) + rest + ")"), name + ("(\"" + s.substr(0, 16) + "...\" (" + fmt((int)s.size()) + " chars)" + rest + ")"));
}

EXPORT void onPlanTopViewRendered(const char* png) { noteImage("onPlanTopViewRendered", png); }
EXPORT void onPlanTopViewRenderError() { note("onPlanTopViewRenderError"); }
EXPORT void onPlanTopPrintViewRendered(const char* jpg, int32_t w, int32_t h) { noteImage("onPlanTopPrintViewRendered", jpg, ", " + fmt(w) + ", " + fmt(h)); }
EXPORT void onPlanTopPrintViewRenderError() { note("onPlanTopPrintViewRenderError"); }
EXPORT void updateZoomLevel(float zoom) { note("updateZoomLevel", zoom); }
EXPORT void openConstruction() { note("openConstruction"); }
EXPORT void openFurniture() { note("openFurniture"); }
EXPORT void onMeasureToolChanged(int32_t active) { note("onMeasureToolChanged", active != 0); }
EXPORT void onMarkerFound() { note("onMarkerFound"); }
EXPORT void onMarkerLost() { note("onMarkerLost"); }
EXPORT void setArHelpViewMode(int32_t mode, int32_t enabled) { note("setArHelpViewMode", mode, enabled != 0); }

// data/localization.json: one flat object of "key": "text".
EXPORT char* getLocalizedString(const char* key)
{
    note("getLocalizedString", key);
    std::string text;
    if (key && readData("localization.json", text))
    {
        nlohmann::json j = nlohmann::json::parse(text, nullptr, false);
        if (j.is_object() && j.contains(key)) return dup(j[key].get<std::string>());
    }
    return dup(key ? key : "");
}

// ---- catalog items and materials ---------------------------------------------------------------
// Item "catalog:object" is data/catalog/<catalog>/<object>.json ("zenderia_white" when no catalog).
EXPORT void requestCatalogItem(const char* id)
{
    note("requestCatalogItem", id);
    std::string s = id ? id : "", json;
    size_t colon = s.find(':');
    std::string path = colon == std::string::npos ? "zenderia_white/" + s : s.substr(0, colon) + "/" + s.substr(colon + 1);
    if (!readData("catalog/" + path + ".json", json)) json.clear();
    call("on_catalog_item_loaded", s.c_str(), json.c_str());
}

// Material key k: shading data/materials/k.json, textures data/materials/k.textures.json (optional).
EXPORT void requestMaterial(const char* key)
{
    note("requestMaterial", key);
    std::string k = key ? key : "", json;
    if (!readData("materials/" + k + ".json", json))
    {
        call("on_material_loaded_error", k.c_str());
        return;
    }
    call("on_material_loaded", k.c_str(), json.c_str());
    if (!readData("materials/" + k + ".textures.json", json)) json = "[]";
    call("on_textures_loaded", k.c_str(), json.c_str());
}

// ---- the native app's side: typed commands -----------------------------------------------------
struct Arg { int i = 0; float f = 0; V2 v2{}; V3 v3{}; std::string s; void* p = nullptr; std::vector<uint32_t> buf; };
struct ByteData { uint8_t* data; int32_t length; };

template<class R, class... T> static R fn(void* f, T... x) { return ((R (*)(T...))f)(x...); }

static bool tokenize(const char* c, std::vector<std::string>& t)
{
    while (*c)
    {
        if (isspace((unsigned char)*c)) { c++; continue; }
        std::string w;
        if (*c == '"')
        {
            for (c++; *c && *c != '"'; c++) w += (*c == '\\' && c[1]) ? *++c : *c;
            if (!*c++) return false;
        }
        else while (*c && !isspace((unsigned char)*c)) w += *c++;
        t.push_back(w);
    }
    return true;
}

static bool number(const std::string& s, float& v)
{
    char* e;
    v = strtof(s.c_str(), &e);
    return !s.empty() && !*e;
}

// Parses the arguments that the part of sig after '_' names; returns the reason when it fails.
static std::string parseArgs(const Cb& c, const std::vector<std::string>& t, std::vector<Arg>& args)
{
    const char* sig = strchr(c.sig, '_');
    size_t k = 1, arrays = 0;
    auto next = [&](float& v) { return number(t[k++], v); };
    for (const char* s = sig ? sig + 1 : ""; *s; s++)
    {
        Arg a;
        bool ok = true;
        if (k + (*s == 'v' ? s[1] - '0' : 1) > t.size()) return "missing arguments";
        if (*s == 'v') ok = *++s == '2' ? next(a.v2.x) && next(a.v2.y) : next(a.v3.x) && next(a.v3.y) && next(a.v3.z);
        else if (*s == 'I') { ok = number(t[k++], a.f); a.i = (int)a.f; }
        else if (*s == 'F') ok = number(t[k++], a.f);
        else if (*s == 'B')
        {
            const std::string& b = t[k++];
            a.i = b == "1" || b == "true";
            ok = a.i || b == "0" || b == "false";
        }
        else if (*s == 'S')
        {
            a.s = t[k++];
            if (a.s[0] == '@' && !readFile(a.s.substr(1), a.s) && !readData(a.s.substr(1), a.s)) return "cannot read " + t[k - 1];
        }
        else if (*s == 'P')
        {
            a.p = planRefOf(t[k]);
            if (!a.p && t[k] != "0") return "no plan element " + t[k];
            k++;
        }
        else if (*s == 'A')
        {
            std::string layout = c.layout, items;
            for (size_t n = arrays++; n--;) layout = layout.substr(layout.find(' ') + 1);
            layout = layout.substr(0, layout.find(' '));
            std::vector<std::string> nums;
            tokenize(t[k++].c_str(), nums);
            for (size_t j = 0; j < nums.size(); j++)
            {
                float v;
                if (!number(nums[j], v)) return "bad number " + nums[j];
                int32_t iv = (int32_t)v;
                uint32_t w;
                memcpy(&w, layout[j % layout.size()] == 'i' ? (void*)&iv : (void*)&v, 4);
                a.buf.push_back(w);
            }
            if (nums.size() % layout.size()) return "array items of " + layout + " expected";
            a.i = (int)(nums.size() / layout.size());
            a.p = a.i ? a.buf.data() : nullptr;
        }
        if (!ok) return "bad argument " + t[k - 1];
        args.push_back(std::move(a));
    }
    return k == t.size() ? "" : "too many arguments";
}

static std::string invoke(const Cb& c, std::vector<Arg>& a)
{
    std::string s = c.sig;
    void* f = c.fn;
    auto S = [&](int k) { return a[k].s.c_str(); };
    if (s == "V") fn<void>(f);
    else if (s == "V_I" || s == "V_B") fn<void>(f, a[0].i);
    else if (s == "V_II" || s == "V_IB") fn<void>(f, a[0].i, a[1].i);
    else if (s == "V_IIIB") fn<void>(f, a[0].i, a[1].i, a[2].i, a[3].i);
    else if (s == "V_F") fn<void>(f, a[0].f);
    else if (s == "V_FFFF") fn<void>(f, a[0].f, a[1].f, a[2].f, a[3].f);
    else if (s == "V_S") fn<void>(f, S(0));
    else if (s == "V_SS") fn<void>(f, S(0), S(1));
    else if (s == "V_SI") fn<void>(f, S(0), a[1].i);
    else if (s == "V_SIB") fn<void>(f, S(0), a[1].i, a[2].i);
    else if (s == "V_Sv3BBI") fn<void>(f, S(0), a[1].v3, a[2].i, a[3].i, a[4].i);
    else if (s == "V_P") fn<void>(f, a[0].p);
    else if (s == "V_PB" || s == "V_PI") fn<void>(f, a[0].p, a[1].i);
    else if (s == "V_Pv3v3") fn<void>(f, a[0].p, a[1].v3, a[2].v3);
    else if (s == "V_PAA") fn<void>(f, a[0].p, a[1].p, a[1].i, a[2].p, a[2].i);
    else if (s == "V_v2I") fn<void>(f, a[0].v2, a[1].i);
    else if (s == "V_Iv3") fn<void>(f, a[0].i, a[1].v3);
    else if (s == "V_Iv3v3") fn<void>(f, a[0].i, a[1].v3, a[2].v3);
    else if (s == "V_Iv3v3I") fn<void>(f, a[0].i, a[1].v3, a[2].v3, a[3].i);
    else if (s == "V_IIv3v3") fn<void>(f, a[0].i, a[1].i, a[2].v3, a[3].v3);
    else if (s == "V_IA") fn<void>(f, a[0].i, a[1].p, a[1].i);
    else if (s == "V_ISAAAA") fn<void>(f, a[0].i, S(1), a[2].p, a[2].i, a[3].p, a[3].i, a[4].p, a[4].i, a[5].p, a[5].i);
    else if (s == "B") return fmt(fn<int32_t>(f) != 0);
    else if (s == "F") return fmt(fn<float>(f));
    else if (s == "v3_v2") return fmt(fn<V3>(f, a[0].v2));
    else if (s == "v3_I") return fmt(fn<V3>(f, a[0].i));
    else if (s == "Bd_II")
    {
        ByteData d = fn<ByteData>(f, a[0].i, a[1].i);
        std::string kind = d.length >= 4 && !memcmp(d.data, "\x89PNG", 4) ? " PNG"
            : d.length >= 2 && d.data[0] == 0xFF && d.data[1] == 0xD8 ? " JPG" : "";
        free(d.data);
        return std::to_string(d.length) + " bytes" + kind;
    }
    return "";
}

// "name arg arg ...": calls the registered managed callback `name` (see README.md for the syntax).
EXPORT int standin_command(const char* line)
{
    std::vector<std::string> t;
    std::vector<Arg> args;
    if (!tokenize(line ? line : "", t) || t.empty()) { out("standin_command: cannot read the line"); return -1; }
    const Cb* c = findCb(t[0].c_str());
    std::string why = !c ? "unknown callback" : !c->fn ? "callback not registered" : parseArgs(*c, t, args);
    if (!why.empty())
    {
        out(t[0] + ": " + why);
        return -1;
    }
    // As the app: it loads a configuration into the core before showing it, not when the shown one is set again
    // (the scripts ignore that too until other content replaces it).
    static int shown = -1;
    if (t[0] == "set_plan_object" && args[0].i != shown) confSetPlanObject(shown = args[0].i);
    else if (t[0] == "clear_content" || t[0] == "set_item" || t[0] == "set_plan_xml" || t[0] == "set_configuration") shown = -1;
    std::string result = invoke(*c, args);
    if (!result.empty()) out(t[0] + " -> " + result);
    return 0;
}
