/* Stands in for the old Graphviz API that Callalin.GraphLayout calls (see graphviz.h). It exports that API's
   names, so it reaches Debian's libgvc and libcgraph through dlopen and dlsym, each bound to its own symbols
   first (RTLD_DEEPBIND), and loads the layout plugins that way too, as Mono makes this library's names global. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "graphviz.h"

static void *library(const char *path)
{
	void *handle = dlopen(path, RTLD_LAZY | RTLD_LOCAL | RTLD_DEEPBIND);
	if (!handle) {
		fprintf(stderr, "%s\n", dlerror());
		abort();
	}
	return handle;
}

static void *libgvc(void)
{
	static void *handle;
	return handle ? handle : (handle = library("libgvc.so.6"));
}

#define CG(f) ((__typeof__(&cg_##f))dlsym(libgvc(), #f))

static void *plugin(const char *name)
{
	char origin[PATH_MAX], path[PATH_MAX + 64], symbol[64];
	dlinfo(libgvc(), RTLD_DI_ORIGIN, origin);
	snprintf(path, sizeof path, "%s/graphviz/libgvplugin_%s.so.6", origin, name);
	snprintf(symbol, sizeof symbol, "gvplugin_%s_LTX_library", name);
	return dlsym(library(path), symbol);
}

GVC_t *gvContext(void)
{
	static lt_symlist_t builtins[] = {
		{"gvplugin_dot_layout_LTX_library", NULL}, {"gvplugin_neato_layout_LTX_library", NULL}, {NULL, NULL}};
	builtins[0].address = plugin("dot_layout");
	builtins[1].address = plugin("neato_layout");
	return CG(gvContextPlugins)(builtins, 0);
}

Agraph_t *agopen(char *name, int kind)
{
	Agraph_t *g = calloc(1, sizeof *g);
	/* kind: AGDIGRAPH (1) for a directed graph, AGRAPH (0) for an undirected one */
	g->cg = CG(agopen)(name, *(Agdesc_t *)dlsym(libgvc(), kind & 1 ? "Agdirected" : "Agundirected"), NULL);
	return g;
}

void agclose(Agraph_t *g)
{
	Agnode_t *n, *next_node;
	Agedge_t *e, *next_edge;
	for (n = g->nodes; n; n = next_node) {
		for (e = n->out; e; e = next_edge) {
			next_edge = e->next;
			free(e);
		}
		next_node = n->next;
		free(n->name);
		free(n);
	}
	CG(agclose)(g->cg);
	free(g);
}

Agnode_t *agnode(Agraph_t *g, char *name)
{
	Agnode_t **last = &g->nodes;
	void *cg = CG(agnode)(g->cg, name, 1);
	for (; *last; last = &(*last)->next)
		if ((*last)->cg == cg)
			return *last;
	*last = calloc(1, sizeof **last);
	(*last)->cg = cg;
	(*last)->name = strdup(name);
	return *last;
}

Agedge_t *agedge(Agraph_t *g, Agnode_t *tail, Agnode_t *head)
{
	Agedge_t **last = &tail->out;
	while (*last)
		last = &(*last)->next;
	*last = calloc(1, sizeof **last);
	(*last)->cg = CG(agedge)(g->cg, tail->cg, head->cg, NULL, 1);
	(*last)->tail = tail;
	(*last)->head = head;
	return *last;
}

Agsym_t *agraphattr(Agraph_t *g, char *name, char *value) { return CG(agattr)(g->cg, AGRAPH, name, value); }
Agsym_t *agnodeattr(Agraph_t *g, char *name, char *value) { return CG(agattr)(g->cg, AGNODE, name, value); }
Agsym_t *agedgeattr(Agraph_t *g, char *name, char *value) { return CG(agattr)(g->cg, AGEDGE, name, value); }

/* obj is a graph, a node or an edge, each of which begins with its object in cgraph */
int agset(void *obj, char *name, char *value) { return CG(agset)(*(void **)obj, name, value); }
char *agget(void *obj, char *name) { return CG(agget)(*(void **)obj, name); }

Agnode_t *agfstnode(Agraph_t *g) { return g->nodes; }
Agnode_t *agnxtnode(Agraph_t *g, Agnode_t *n) { return n->next; }
Agedge_t *agfstout(Agraph_t *g, Agnode_t *n) { return n->out; }
Agedge_t *agnxtout(Agraph_t *g, Agedge_t *e) { return e->next; }

int gvLayout(GVC_t *gvc, Agraph_t *g, const char *engine)
{
	Agnode_t *n;
	Agedge_t *e;
	int result = CG(gvLayout)(gvc, g->cg, engine);
	if (result != 0)
		return result;
	g->u.bb = GD_bb(g->cg);
	for (n = g->nodes; n; n = n->next) {
		n->u.coord = ND_coord(n->cg);
		n->u.width = ND_width(n->cg);
		n->u.height = ND_height(n->cg);
		n->u.shape_info = ND_shape_info(n->cg);
		for (e = n->out; e; e = e->next)
			e->u.spl = ED_spl(e->cg);
	}
	return 0;
}

int gvFreeLayout(GVC_t *gvc, Agraph_t *g) { return CG(gvFreeLayout)(gvc, g->cg); }
